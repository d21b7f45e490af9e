/*
 * Opens the "TestUI" view through the UI manager when this component starts.
 */
using UnityEngine;
using IxraTor.Core;
using IxraTor.Utilities;


public class TTTTT : UIBase
{
    void Start()
    {
        MonoSingleton<UIManager>.Instance.Open("TestUI", UIManager.SHOW_INTUPLE, "", null);
    }
}
