/*
 * Shows each tire slot of the default vehicle with its remaining durability and lets the player
 * remove the tire in a slot. Awake indexes the children of the Auto object and wires each child's
 * button to UnisTire. UnisTire removes matching tires through the travel service and redraws.
 * ShowTire reads the tire list from the default AutoData on display and again every frame in
 * Update, so the slots follow tire changes made anywhere else.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using Utilities = IxraTor.Utilities;

using App.Common;
using App.Model;

public class LookTire : UIBase{

	private List<Transform> TireGameObjects = null;
	private Dictionary<Transform, int> TirePosition = null;
    private void Awake(){
        CollectObject();
		TireGameObjects = new List<Transform>();
		TirePosition = new Dictionary<Transform, int>();


		int i = 0;
		for (int position = 0; position < Tires.PositionCount; position++) _gos["Auto"].transform.Find("Tire_" + position);//预制体上的轮位Tire_0到Tire_9
		foreach (Transform go in _gos["Auto"].transform){
			TireGameObjects.Add(go);
		}

		// Slot indices come from child order here, while the click handler below reads the
		// position from the child's name suffix, so child order and names in the prefab have to
		// match for a slot to show and remove the same tire.
		i = 0;
		foreach (Transform go in TireGameObjects){
			TirePosition.Add(go, i);
			i++;
		}

		foreach(Transform go in _gos["Auto"].transform){
			// A child named Tire_3 removes position 3; a name with no '_' followed by an integer
			// makes the split index or int.Parse throw when the button is clicked.
			go.GetComponentInChildren<Button>().onClick.AddListener(() => 
            {
                UnisTire(int.Parse(go.name.Split('_')[1]));
            });
		}
    }

    public void Update(){		
		ShowTire();
	}

    public override void OnDisplay(object args){
        CollectObject();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
        base.OnDisplay(args);
		ShowTire();
    }


    void ShowTire()
	{		
		//显示正确的轮胎耐久
		foreach(KeyValuePair<Transform, int> kv in TirePosition)
		{
			// Each slot is first drawn empty: transparent image, the no-tire text and a hidden
			// remove button. Only a tire whose Position equals the slot index switches it to
			// visible.
			kv.Key.GetComponent<Image>().color = new Color(1, 1, 1, 0);
			kv.Key.Find("Value").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("LookTireScript_NoTyre");
			kv.Key.Find("Unins").gameObject.SetActive(false);
			foreach(Tires tire in Utilities.MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires)
			{
				if (kv.Value == tire.Position){
					
						// Scrap mileage is scaled by the vehicle's tire bonus plus the buff
						// effect, as percent points. For example, ScrapMileage 1000 with TirePlus
						// 10 and TireLifeEffect 10 gives 1000 * 120 / 100 = 1200, and a Distance
						// of 300 then shows (1 - 300/1200) * 100 = 75.0%.
						float ScrapMileage = tire.Characteristic["ScrapMileage"] * (100f + ((float)Utilities.MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.TirePlus + 
					                                                  Utilities.MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.TireLifeEffect)) / 100f;
					float Distance = tire.Characteristic["Distance"];
					kv.Key.GetComponent<Image>().color = new Color(1, 1, 1, 1);
					
					kv.Key.Find("Value").GetComponent<Text>().text = ((1 - (Distance / (ScrapMileage)) ) * 100).ToString("0.0") + "%";
					kv.Key.Find("Unins").gameObject.SetActive(true);
					break;
				}
				else
				{
					kv.Key.GetComponent<Image>().color = new Color(1, 1, 1, 0);
					kv.Key.Find("Value").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("LookTireScript_NoTyre");
					kv.Key.Find("Unins").gameObject.SetActive(false);
				}
			}
		}
	}

    void UnisTire(int tireID){
        // Walks the tire list from the last index to the first and passes the index to LoseTire,
        // so if a removal shifts later entries, the lower indices still to be visited stay where
        // they were.
        for (int i = Utilities.MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires.Count - 1; i >= 0; i--)
                    {
                        if (Utilities.MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires[i].Position == tireID)
                        {
                            GameMgr.Get<ITravel>().LoseTire(i);
                        }
                    }
		Debug.Log("拆轮胎" + tireID);

		ShowTire();
    }

    void Close(){
        UIManager.Instance.Close("LookTire");
    }

}
