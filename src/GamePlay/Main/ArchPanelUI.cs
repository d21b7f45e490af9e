/*
 * Rebuilds the achievement list each time the panel is shown, creating one card per archive entry
 * in the global data and then binding the close button. Unlocked cards show their image and locked
 * ones show a lock, and clicking a card opens a dialog with the description or a not-unlocked
 * message.
 */
using UnityEngine;
using IxraTor.Core;
using UnityEngine.UI;
using IxraTor.Utilities;
using UnityEngine.Events;

public class ArchivementPanel : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        InitAllArchive();
        // Listeners are cleared before adding, so repeated displays leave a single close handler.
        Close();
    }

    void Close()
    {
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(
        delegate
        {
            UIManager.Instance.Close(this);
        });
    }
    void InitAllArchive()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during this loop
        // and the old cards are gone by the next frame.
        if (_gos["Viewport"].transform.Find("Content").childCount > 0) for (int i = 0; i < _gos["Viewport"].transform.Find("Content").childCount; i++)
                Destroy(_gos["Viewport"].transform.Find("Content").GetChild(i).gameObject);
        foreach (var item in ArchivementMono.Instance.archivementGlobalData.AllArchives.Values)
        {
            GameObject Card = ResourceManager.Instance.Instantiate("Prefabs/UI/ArchivePanelItm", _gos["Viewport"].transform.Find("Content"));
            Card.transform.Find("Title").GetComponent<Text>().text = item.Name;
            Card.transform.Find("Image").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("pic/Archive/" + item.Image);         
            Card.transform.Find("Title").gameObject.SetActive(true);
            Card.transform.Find("Image").gameObject.SetActive(item.Unlock);
            Card.transform.Find("Lock").gameObject.SetActive(!item.Unlock);
            Card.GetComponent<Button>().onClick.RemoveAllListeners();
            
            Card.GetComponent<Button>().onClick.AddListener(
                 delegate
                 {
                     // Each card's handler captures its own item and reads Unlock when clicked,
                     // not when the card was built.
                     UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Achievement", item.Unlock ? item.Description : Localization.Instance.GetText("ArchivementPanel_NotUnlock"), null, "Common_Confirm", () => { }));
                 });
        }
    }
}
