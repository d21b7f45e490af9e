/*
 * Hero marker on the map that opens or closes SetHeroPanel on click. Start wires leftClick to
 * OpenPanel. The panel opens at the mouse position with HeroID, or closes when IsClose is set.
 */
using IxraTor.Core;
using UnityEngine;
using UnityEngine.Events;
using IxraTor.Utilities;
using UnityEngine.EventSystems;

public class HeroButton : MonoBehaviour, IPointerClickHandler
{
    [HideInInspector]
    public int HeroID;
    public bool IsClose;
    public UnityEvent leftClick;
    public void Start()
    {
        leftClick.AddListener(OpenPanel);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only the right mouse button invokes leftClick. Other buttons do nothing.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            leftClick.Invoke();
        }
    }

    public void OpenPanel()
    {
        if (IsClose)
        {
            UIManager.Instance.Close("SetHeroPanel");
            return;
        }
        UIManager.Instance.Open("SetHeroPanel", new SetHeroPanel.HeroPanel(Input.mousePosition, HeroID));
    }
}
