/*
 * Drives the tutorial hint popup. Each time it is enabled it hides the popup and waits ten frames.
 * After that it asks the tutorial manager every frame to check for a hint, and Show fills the
 * popup's title and description from the ToturialHint table. The three popup buttons either ban
 * the current hint, turn tutorials off, or just close, and all of them hide the popup.
 */
using App.Common;
using UnityEngine;
using UnityEngine.UI;

public class ToturialPivot : MonoBehaviour
{
    /// <summary>
    /// Frames left to skip before hint checks begin. It is reset to 10 on every enable.
    /// </summary>
    int i;
    private void OnEnable()
    {
        i = 10;
        Set(false);
    }

    private void Awake()
    {
        transform.Find("ToturialHint/BtnNotThis").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("ToturialHint/BtnNotThis").GetComponent<Button>().onClick.AddListener(()=>
        {
            // This runs before Set(false) because Set(false) clears CurHintID, which is the key
            // this line writes under.
            GameMgr.Get<IToturialManager>().GetHintData().BanHints[GameMgr.Get<IToturialManager>().GetHintData().CurHintID] = false;
            Set(false);
        });
        transform.Find("ToturialHint/BtnNotAll").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("ToturialHint/BtnNotAll").GetComponent<Button>().onClick.AddListener(() =>
        {
            GameMgr.Get<IToturialManager>().GetHintData().CanToturial = false;
            Set(false);
        });
        transform.Find("ToturialHint/BtnClose").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("ToturialHint/BtnClose").GetComponent<Button>().onClick.AddListener(() =>
        {
            Set(false);
        });
    }

    void Set(bool Open)
    {
        if (!Open)
            GameMgr.Get<IToturialManager>().GetHintData().CurHintID = "";
        transform.Find("ToturialHint").gameObject.SetActive(Open);
    }

    public void Show(string HintID)
    {
        Set(true);
        transform.Find("ToturialHint/Title").GetComponent<Text>().text = Data.Instance.TableAgent.GetString("ToturialHint", HintID, "Title");
        transform.Find("ToturialHint/Description").GetComponent<Text>().text = Data.Instance.TableAgent.GetString("ToturialHint", HintID, "Description");
    }

    // Update is called once per frame
    void Update()
    {
        if(i > 0)
        {
            i = i - 1;
            return;
        }
            
        // Runs every frame once the countdown reaches 0. For example, after an enable the first
        // check happens on the 11th Update.
        GameMgr.Get<IToturialManager>().UpdateCheckTheHint();
    }
}
