/*
 * Shows achievement entries as pop-up items and keeps the window above its siblings. Update relies
 * on the parent recorded in OnDisplay. ShowArchive fills one item per call from the entry it looks
 * up by name.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 成就图鉴CG
/// </summary>
public class ArchivementMainUI : UIBase
{
    
    Transform parent;

    public override void OnDisplay(object args)
    {
        parent = transform.parent;      
        base.OnDisplay(args);
    }
    public void Update()
    {       
        if(transform.parent!=parent)
        {
            transform.SetParent(parent);
        }
        // When the window is not the last child, it moves to the root. On the next frame the
        // parent check reattaches it, and SetParent adds it as the last child, so it draws above
        // its siblings.
        if(transform.GetSiblingIndex()!=(parent.childCount-1))
        {
            transform.SetParent(transform.root);
        }
    }
    public void ShowArchive(string Name)
    {
        GameObject obj = Singleton<ResourceManager>.Instance.Instantiate("Prefabs/UI/ArchiveItm",transform.Find("List"));
        ArchivementMono.Archive archive = MonoSingleton<ArchivementMono>.Instance.GetArchive(Name);
        Utils.SetListener(obj.GetComponent<Button>().onClick, ()=>
        {
            Destroy(obj);
        });
        obj.transform.Find("Title").GetComponent<Text>().text = archive.Name;
        obj.transform.Find("Description").GetComponent<Text>().text = archive.Description;
        obj.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("pic/Archive/" + archive.Image);
        // An item is removed after ten seconds unless a click destroys it first.
        Destroy(obj,10);
    }
}
