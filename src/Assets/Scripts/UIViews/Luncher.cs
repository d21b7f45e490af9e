/*
 * Runs a side-scrolling launcher backdrop. Awake loads prefabs from Resources when no cloud array
 * was assigned in the inspector. Start spawns the player, the sun, one cloud, and two copies each
 * of sky, mountain and ground. Update moves everything left each frame and spawns clouds, near
 * props and stones on timers. Props that pass a left edge are destroyed, while the sky, mountain
 * and ground pairs are moved back to the right so they loop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using IxraTor.Utilities;
using IxraTor.Core;
using BehaviorDesigner.Runtime.Tasks;
using App.Common;
using System;
using App.Tool;
public class Luncher : UIBase
{
    GameObject sun;


    public GameObject playerprefab;
    GameObject player;

    public GameObject[] clouds;

    public GameObject[] nearitem;

    public GameObject[] mediumitem;

    public GameObject[] sandgrounds;

    public GameObject[] skyprefabs;

    public GameObject[] mountainprefabs;

    public GameObject sunprefeb;

    [Header("¿ÕÏÐÊ±¼ä")]
    int far;
    int near;
    int medium;

    int lastitem;

    List<GameObject> mountains;


    List<GameObject> skys;

    List<GameObject> items;
    List<GameObject> cloud_list;


    List<GameObject> grounds;

    float fartimeval;
    float neartimeval;
    float mediumtimeval;

    Animator ani;

    void Awake()
    {
        // 预制体上拖好的引用：主角、太阳，三种云、十二种近景、两种中景（石头）、两段沙地、两段天空、两段山
        if (clouds.Length == 0)
        {
            playerprefab = Resources.Load<GameObject>("Prefabs/Luncher/Player");
            sunprefeb = Resources.Load<GameObject>("Prefabs/Luncher/Sun");
            clouds = Prefabs("cloud", 3);
            nearitem = Prefabs("item", 12);
            mediumitem = Prefabs("stone", 2);
            sandgrounds = Prefabs("ground", 2);
            skyprefabs = Prefabs("sky", 2);
            mountainprefabs = Prefabs("mountain", 2);
        }
    }

    /// <summary>
    /// Loads the assets named name plus index. For example, Prefabs("cloud", 3) loads cloud0,
    /// cloud1 and cloud2. Any asset that isn't found leaves null in its slot.
    /// </summary>
    GameObject[] Prefabs(string name, int count)
    {
        GameObject[] prefabs = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            prefabs[i] = Resources.Load<GameObject>("Prefabs/Luncher/" + name + i);
        }
        return prefabs;
    }

    private void Start()
    {
        lastitem = 0;

        // Each timer starts at the low end of its threshold range, so the first spawn can come
        // within moments rather than after a full interval.
        fartimeval = 60;
        neartimeval = 8f;
        mediumtimeval = 20;
        grounds = new List<GameObject>();
         items = new List<GameObject>();
         cloud_list = new List<GameObject>();
         skys = new List<GameObject>();
         mountains = new List<GameObject>();

   

        player = Instantiate(playerprefab);
        ani = player.GetComponent<Animator>();
        sun = Instantiate(sunprefeb);
        cloud_list.Add(Instantiate(clouds[0]));
        skys.Add(Instantiate(skyprefabs[0]));
        skys.Add(Instantiate(skyprefabs[1]));
        mountains.Add(Instantiate(mountainprefabs[0]));
        mountains.Add(Instantiate(mountainprefabs[1]));
        grounds.Add(Instantiate(sandgrounds[0]));
        grounds.Add(Instantiate(sandgrounds[1]));
    }

    private void Update()
    {
        ani.enabled = true;
        fartimeval += Time.deltaTime;
        neartimeval += Time.deltaTime;
        mediumtimeval += Time.deltaTime;
        // Thresholds are re-drawn every frame, not once per spawn, so a timer fires on the first
        // frame it exceeds that frame's draw. The int Range excludes its max, giving far 60–99,
        // near 8–11 and medium 20–24.
        far = UnityEngine.Random.Range(60, 100);
        near = UnityEngine.Random.Range(8, 12);
        medium = UnityEngine.Random.Range(20, 25);

        if (fartimeval > far)
        {
            int modelindex = UnityEngine.Random.Range(0, 3);
            GameObject temploadcloud = Instantiate(clouds[modelindex]);
            cloud_list.Add(temploadcloud);

            fartimeval = 0;
        }

        if (neartimeval > near)
        {
            int modelindex = UnityEngine.Random.Range(0, 12);
            // When the roll repeats the previous prop, nothing spawns but the timer still resets,
            // so the same near prop never appears twice in a row. Because lastitem starts at 0,
            // item0 can't be the first prop.
            if (lastitem != modelindex)
            {
                GameObject temploadcloud = Instantiate(nearitem[modelindex]);
                items.Add(temploadcloud);
                lastitem = modelindex;
            }

            neartimeval = 0;
        }

        if (mediumtimeval > medium)
        {
            int modelindex = UnityEngine.Random.Range(0, 2);
            GameObject temploadcloud = Instantiate(mediumitem[modelindex]);

            items.Add(temploadcloud);
            mediumtimeval = 0;
        }

        // The sun drifts left at 0.02 units per second and has no wrap-around.
        sun.transform.Translate(Vector3.left / 50 * Time.deltaTime);
        // Items whose clone name starts with "stone" are removed past x -20, and all others past x
        // -10. After a removal the loop breaks, so items after it skip their move for that frame.
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].transform.position.x < -10)
            {
                if (!items[i].name.StartsWith("stone"))
                {
                    Destroy(items[i]);
                    items.RemoveAt(i);
                    break;
                }
            }
            if (items[i].transform.position.x < -20)
            {
                if (items[i].name.StartsWith("stone"))
                {
                    Destroy(items[i]);
                    items.RemoveAt(i);
                    break;
                }
            }
            items[i].transform.Translate(Vector3.left * 4 * Time.deltaTime);
        }

        // Clouds move at 0.1 units per second and are never removed here.
        for (int i = 0; i < cloud_list.Count; i++)
        {
            cloud_list[i].transform.Translate(Vector3.left / 10 * Time.deltaTime);
        }

        // Ground moves at 4 units per second, the same speed as the props. A segment passing x -18
        // jumps to x 17.5, so the two segments take turns in front.
        for (int i = 0; i < grounds.Count; i++)
        {
            grounds[i].transform.Translate(Vector3.left * 4 * Time.deltaTime);

            if (grounds[i].transform.position.x < -18)
            {
                grounds[i].transform.position = new Vector3(17.5f, -3.8f, 0);
            }
        }
        // Sky wraps from x -30 to x 60, and the mountains below wrap from x -22 to x 28, both at
        // 0.1 units per second.
        for (int i = 0; i < skys.Count; i++)
        {
            skys[i].transform.Translate(Vector3.left / 10 * Time.deltaTime);

            if (skys[i].transform.position.x < -30)
            {
                skys[i].transform.position = new Vector3(60f, 3.7f, 0);
            }
        }

        for (int i = 0; i < mountains.Count; i++)
        {
            mountains[i].transform.Translate(Vector3.left / 10 * Time.deltaTime);

            if (mountains[i].transform.position.x < -22)
            {
                mountains[i].transform.position = new Vector3(28, -0.8f, 0);
            }
        }
    }

    /// <summary>
    /// Moves each object left at 1 unit per second. An object is snapped to revisionpos once its x
    /// drops below the negative of leftrange, which is given as a positive distance.
    /// </summary>
    void Backgroundmove(List<GameObject> objs, int leftrange, Vector3 revisionpos)
    {
        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].transform.Translate(Vector3.left * Time.deltaTime);

            if (objs[i].transform.position.x < -leftrange)
            {
                objs[i].transform.position = revisionpos;
            }
        }
    }
}
