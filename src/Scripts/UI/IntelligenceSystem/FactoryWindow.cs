/*
 * Factory window that switches between a main menu, a maintain panel and an upgrade panel, plus a
 * Back button, by toggling their active state. Awake collects the child objects, caches the four
 * objects and wires Back and Close once. OnDisplay shows the main menu only in CityState with a
 * current city whose AppearanceName contains "SafeCity" or "SelfCity". Every other case goes
 * straight to the maintain panel with Back hidden.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class FactoryWindow : UIBase
{
    #region Member fields
    private GameObject _Main;
    private GameObject _Maintain;
    private GameObject _Upgrade;
    private GameObject _Back;
    #endregion

    #region UI lifecycle
    void Start()
    {

    }
    void Awake()
    {
        CollectObject();
        _gos["Back"].GetComponent<Button>().onClick.AddListener(Back);
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);

        _Main = _gos["MainWindow"].gameObject;
        // These lookups need MaintainWindow and CartWindow components on those objects. The result
        // is just the same GameObject.
        _Maintain = _gos["MaintainWindow"].GetComponent<MaintainWindow>().gameObject;
        _Upgrade = _gos["UpgradeWindow"].GetComponent<CartWindow>().gameObject;
        _Back = _gos["Back"].gameObject;
    }



    public override void OnDisplay(object args)
    {
        CityData _temp;
        // Both conditions must hold. The city is read only when the command state is "CityState".
        if(GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out _temp))
        {
            if (_temp.AppearanceName.Contains("SafeCity") || _temp.AppearanceName.Contains("SelfCity"))
            {
                OpenMain();
                return;
            }
        }
        OpenMaintain(1);
    }
    #endregion

    #region Member methods

    private void OpenMain()
    {
        _Back.SetActive(false);
        _Main.SetActive(true);
        _Maintain.SetActive(false);
        _Upgrade.SetActive(false);
        _gos["Maintain"].GetComponent<Button>().onClick.AddListener(Maintain);
        _gos["Upgrade"].GetComponent<Button>().onClick.AddListener(Upgrade);
    }

    /// <summary>
    /// A `_lock` of 0 shows Back, as when reached from the main menu. Any other value hides it,
    /// which is why OnDisplay passes 1.
    /// </summary>
    private void OpenMaintain(int _lock)
    {
        if (_lock == 0 )
            _Back.SetActive(true);
        else
            _Back.SetActive(false);
        _Main.SetActive(false);
        _Maintain.SetActive(true);
        _Upgrade.SetActive(false);
    }

    /// <summary>
    /// Upgrade is reachable only from the main menu, so Back always shows here.
    /// </summary>
    private void OpenUpgrade()
    {
        _Back.SetActive(true);
        _Main.SetActive(false);
        _Maintain.SetActive(false);
        _Upgrade.SetActive(true);
    }

    private void Maintain()
    {
        OpenMaintain(0);
    }

    private void Upgrade()
    {
        OpenUpgrade();
    }

    private void Back()
    {
        OpenMain();
    }
    private void Close()
    {
        UIManager.Instance.Close("FactoryWindow");
    }
    #endregion
}
