/*
 * Rebuilds the vehicle maintenance panel every frame. It rebinds the Durable, Engine and Tire
 * buttons to IAutoManager calls and rewrites their Repair and Cost texts from the Default AutoData
 * and the LevelUP table. Start runs CollectObject first so that the _gos lookups used in Update
 * resolve.
 */
using App.Save;
using App.Common;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;

public class MaintainWindow : UIBase
{
    private void Start()
    {
        CollectObject();
    }

    private void Update()
    {


        // Listeners are cleared before being added each frame, so a click runs one handler rather
        // than one for every frame the window has been open.
        _gos["Durable"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Durable"].GetComponent<Button>().onClick.AddListener(() =>
        {
            GameMgr.Get<IAutoManager>().Durable();
        });

        _gos["Tire"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Engine"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Engine"].GetComponent<Button>().onClick.AddListener(() =>
        {
            // An EngineDurable of 0 is treated as needing no repair, so the click does nothing.
            if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable == 0)
            {
                return;
            }

            GameMgr.Get<IAutoManager>().Engine(MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable);
        });

        if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable == 0)
        {
            _gos["Engine"].transform.Find("Repair").GetComponent<Text>().text = Localization.Instance.GetText("MaintainWindow_AllGood");
            _gos["Engine"].transform.Find("Cost").GetComponent<Text>().text = "";
        }
        else
        {
            // The LevelUP row key is EngineDurable + 1000. For example, 3 selects row "1003",
            // which supplies Description, Consume and TimeCost.
            _gos["Engine"].transform.Find("Repair").GetComponent<Text>().text = MonoSingleton<Data>.Instance.TableAgent.GetString("LevelUP", (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable + 1000).ToString(), "Description");
            _gos["Engine"].transform.Find("Cost").GetComponent<Text>().text = string.Format(Localization.Instance.GetText("MaintainWindow_Cost"), MonoSingleton<Data>.Instance.TableAgent.GetString("LevelUP", (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable + 1000).ToString(), "Consume"), MonoSingleton<Data>.Instance.TableAgent.GetString("LevelUP", (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable + 1000).ToString(), "TimeCost"));
        }

        // With exactly 10 tires, the Tire button keeps no listener and the method returns before
        // the cost text below is written. Any other count binds Tire().
        if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires.Count == 10)
        {
            _gos["Tire"].transform.Find("Repair").GetComponent<Text>().text = Localization.Instance.GetText("MaintainWindow_TireGood");
            _gos["Tire"].transform.Find("Cost").GetComponent<Text>().text = "";
            return;
        }
        else
        {
            _gos["Tire"].GetComponent<Button>().onClick.AddListener(() =>
            {
                GameMgr.Get<IAutoManager>().Tire();
            });
        }

        MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairTire", "Value");

        _gos["Tire"].transform.Find("Repair").GetComponent<Text>().text = Localization.Instance.GetText("MaintainWindow_TireFix");
        // Tire repair cost and time always come from LevelUP row 1006.
        _gos["Tire"].transform.Find("Cost").GetComponent<Text>().text = string.Format(Localization.Instance.GetText("MaintainWindow_Cost"), MonoSingleton<Data>.Instance.TableAgent.GetString("LevelUP", (1006).ToString(), "Consume"), MonoSingleton<Data>.Instance.TableAgent.GetString("LevelUP", (1006).ToString(), "TimeCost"));
    }
}
