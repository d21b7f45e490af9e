/*
 * Offers the buff choices held in an UpgradeInfo. Each child under the bound group is one choice
 * that lists its buff names, and pressing its choose button passes that choice's buff IDs to the
 * info's act callback. Tapping a listed buff opens a dialog with its description.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class ChooseBuffUI : UIBase
{
    private UpgradeInfo upgradeInfo;
    [ChildComponentBind("MainGruop")]
    private Transform _itemGroup;

    /// <summary>
    /// CollectObject runs in Awake, before OnDisplay uses the bound group.
    /// </summary>
    private void Awake()
    {
        CollectObject();
    }

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        upgradeInfo = args as UpgradeInfo;
        Utils.IteratorChild(_itemGroup, upgradeInfo.Count, InitItem);
    }

    private void InitItem(int index, Transform trans)
    {
        trans.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        Utils.SetListener(trans.transform.Find("ChooseBtn").GetComponent<Button>().onClick, () =>
        {
            // index is the child's position, so each button sends the BuffIDsPrepare entry at that
            // position.
            upgradeInfo.act.Invoke(upgradeInfo.BuffIDsPrepare[index]);
        });
        SetBuff(index, trans.transform.Find("ChoosePannel"));
    }

    public void SetBuff(int index, Transform parent)
    {
        GameObject playerBuff = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/PlayerBuff");
        // Old entries are removed first. Destroy takes effect at the end of the frame, so the loop
        // over the parent's children is not disrupted.
        foreach (Transform item in parent)
        {
            Destroy(item.gameObject);
        }
        foreach (int buffID in upgradeInfo.BuffIDsPrepare[index])
        {
            GameObject go = Instantiate(playerBuff, parent);
            go.GetComponentInChildren<Text>().text = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("PeopleBuff", buffID.ToString(), "Name");
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("PeopleBuff", buffID.ToString(), "Description"),
                null, "Common_Confirm", () => { }));
            });
        }
    }
}
