/*
 * A shop window whose Start, after CollectObject, binds the Close button to closing the window by
 * name through UIManager and binds the buttons named 1, 2 and 3 to their Buy handlers.
 */
using UnityEngine.UI;
using UnityEngine;
using IxraTor.Core;
using IxraTor.Utilities;

public class MarketWindow : UIBase
{
    // Start is called before the first frame update
    private void Start()
    {
        CollectObject();
        // Each button is looked up in _gos by its object name, so renaming a child object breaks
        // this binding.
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
        _gos["1"].GetComponent<Button>().onClick.AddListener(Buy_1);
        _gos["2"].GetComponent<Button>().onClick.AddListener(Buy_2);
        _gos["3"].GetComponent<Button>().onClick.AddListener(Buy_3);
    }

    // Update is called once per frame
    private void Update()
    {

    }
    private void Close()
    {

        UIManager.Instance.Close("MarketWindow");
    }
    private void Buy_1()
    {
    }
    private void Buy_2()
    {
    }
    private void Buy_3()
    {
    }
}
