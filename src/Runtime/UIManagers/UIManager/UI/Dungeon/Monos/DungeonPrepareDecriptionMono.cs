/*
 * Shows a help panel while the pointer is over this element, with text looked up by the
 * GameObject's own name in the DungeonPrepareDescription table. Awake finds the panel under the
 * nearest ancestor named DungeonPrepareUI(Clone) and hides it; Update keeps the panel beside the
 * mouse.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using App.Common;
public class DungeonPrepareDecriptionMono : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    const float XOffset = 5f;
    const float YOffset = 60f;

    private GameObject _helpPanel;
    private void Awake()
    {
        Transform trans = this.transform.parent;
        // The element must sit under that ancestor, since the walk only stops on a name match.
        while (trans.gameObject.name != "DungeonPrepareUI(Clone)")
        {
            trans = trans.parent;
        }
        _helpPanel = trans.Find("HelpPanel").gameObject; 
        _helpPanel.SetActive(false);
    }

    private void Update()
    {
        // The offsets put the panel to the right of and below the cursor: a mouse position of
        // (400, 300) gives (405, 240).
        _helpPanel.transform.position = new Vector2(Input.mousePosition.x + XOffset, Input.mousePosition.y - YOffset);
    }

    private void Destroy()
    {
        GameObject.Destroy(this);
    }
    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        _helpPanel.SetActive(true);
        var name = this.gameObject.name;
        var describtion = MonoSingleton<Data>.Instance.TableAgent.GetString(tableName: "DungeonPrepareDescription", key: name, valueKey: "Description");
        _helpPanel.transform.Find("bg/helpText").GetComponent<Text>().text = describtion;
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        _helpPanel.SetActive(false);
    }
}
