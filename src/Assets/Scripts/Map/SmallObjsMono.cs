/*
 * Spawns decorative sprites at StartPos on a random timer, puts them under the child named Mono
 * and drives their animation from the game speed. Each sprite's name encodes its type and sprite
 * index, which the other methods read back. Every FixedUpdate the environment type goes into
 * DayType. Sprites of another type are swapped for same-index replacements that fade in while the
 * old ones fade out. Sprites past EndPivot are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using App.Common;
using IxraTor.Utilities;

public class SmallObjsMono : MonoBehaviour
{
    public bool CanCreate = false;
    int DayNowType;

    int _dayType;
    /// <summary>
    /// The setter runs ChangeDaytype before storing the value, so the swap compares against the
    /// previous type and happens one FixedUpdate after the type changes.
    /// </summary>
    public int DayType { get { return _dayType; } set { ChangeDaytype(); _dayType = value; } }


    /// <summary>
    /// Two floats separated by '|', the minimum and maximum spawn delay in seconds, e.g. "2|5".
    /// </summary>
    public string CreateRate;
    [System.Serializable]
    public class SpriteObjs
    {
        public Sprite[] _spriteObj;
    }
    public GameObject SpriteMono;
    public GameObject StartPos;
    [SerializeField]
    public SpriteObjs[] _spriteObjs;

    void Start()
    {
        StartCoroutine(RepeateCreate());
        StartCoroutine(ControlMonosIE());
    }


    public void CreateObj(int type, Vector3 pos, Color StartCol, int ID)
    {
        if (GameMgr.Get<IGameTimer>().IsStop) { return; }
        if (!CanCreate) { return; }
        if (_spriteObjs[type]._spriteObj.Length == 0) { return; }
        GameObject Mono = Instantiate(SpriteMono);
        Mono.transform.position = pos;
        Mono.transform.parent = transform.Find("Mono");
        // -1 picks a random sprite; ChangeDaytype passes an old index so the replacement keeps the
        // same slot of the new type.
        if (ID == -1)
        {
            ID = Random.Range(0, _spriteObjs[type]._spriteObj.Length);
        }

        Sprite Img = _spriteObjs[type]._spriteObj[ID];

        Mono.GetComponent<SpriteRenderer>().sprite = Img;
        Mono.GetComponent<SpriteRenderer>().color = StartCol;


        // The format typeObj_type_ID is parsed by ChangeDaytype and matched by ControlMonos.
        Mono.name = "typeObj_" + type + "_" + ID;
    }

    private void ControlMonos()
    {
        foreach (Transform Mono in transform.Find("Mono"))
        {
            if (Mono.name.Contains("typeObj_" + DayType))
            {
                // Alpha moves 0.05 per fixed step, so a fade from 0 to 1 takes about 20 steps;
                // Color addition is not clamped, hence the checks below.
                Mono.GetComponent<SpriteRenderer>().color += new Color(0, 0, 0, 0.05f);
            }
            else
            {
                Mono.GetComponent<SpriteRenderer>().color -= new Color(0, 0, 0, 0.05f);
            }
            if (Mono.GetComponent<SpriteRenderer>().color.a > 1)
            {
                Mono.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
            if (Mono.GetComponent<SpriteRenderer>().color.a < 0)
            {
                Destroy(Mono.gameObject);
            }


            if (GameMgr.Get<IGameTimer>().IsStop)
            {
                return;
            }
            else if (Mono.transform.position.x < transform.Find("EndPivot").position.x)
            {
                Destroy(Mono.gameObject);
            }
        }
    }
    IEnumerator ControlMonosIE()
    {

        while (true)
        {
            foreach (Transform Mono in transform.Find("Mono"))
            {
                try
                {
                    float speed = Data.Instance.Get<AutoData>("Default")._autoMain.Speed;
                    // A speed of 80 gives an animation speed of 2; while paused it is 0. A child
                    // without an Animator throws and is skipped.
                    Mono.GetComponent<Animator>().speed = GameMgr.Get<IGameTimer>().IsStop ? 0 : speed / 40;
                }
                catch
                { }

            }
            yield return new WaitForSeconds(1f / 60);
        }

    }
    IEnumerator RepeateCreate()
    {
        while (true)
        {
            float CD = Random.Range(float.Parse(CreateRate.Split('|')[0]), float.Parse(CreateRate.Split('|')[1]));
            yield return new WaitForSeconds(CD);
            CreateObj(DayType, StartPos.transform.position, new Color(1, 1, 1, 1), -1);
        }
    }
    void ChangeDaytype()
    {
        foreach (Transform Mono in transform.Find("Mono"))
        {
            if (!Mono.name.Contains("typeObj_" + DayType) && Mono.name.Contains("typeObj_"))
            {
                // The replacement starts transparent at the old position. Renaming the old sprite
                // stops it matching any type, so it fades out and is not replaced again.
                CreateObj(DayType, Mono.transform.position, new Color(1, 1, 1, 0), int.Parse(Mono.name.Split('_')[2]));
                Mono.name = "destroying";
            }
        }
    }
    public void ClearMonos()
    {
        foreach (Transform Mono in transform.Find("Mono"))
        {
            Destroy(Mono.gameObject);
        }
    }
    void FixedUpdate()
    {
        DayNowType = Data.Instance.GetSomethingData().NowEnvironmental;
        DayType = DayNowType;
        ControlMonos();
    }

}
