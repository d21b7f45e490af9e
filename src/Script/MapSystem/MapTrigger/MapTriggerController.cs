/*
 * Base trigger behaviour: subclasses register callbacks per runner name and action (enter, stay,
 * exit), and TryRunAction dispatches to the one matching the runner's name. Virtual hooks for
 * init, update, destroy, description and region type default to doing nothing or returning empty.
 * Display names are trimmed from the raw object name and, in play mode, localized.
 */
using System;
using System.Collections.Generic;
using IxraTor.Utilities;
using UnityEngine;

[Serializable]
public class MapTriggerController
{
	public enum TriggerAction
	{
		OnEnter,
		OnStay,
		OnExit
	}

	[NonSerialized]
	private Dictionary<string, Dictionary<int, Action<MapSystem.MapCentext, MapRunner>>> _funcMapping = new Dictionary<string, Dictionary<int, Action<MapSystem.MapCentext, MapRunner>>>();

	[NonSerialized]
	public MapTriggerView triggerView;

	public virtual Type GetViewType()
	{
		return typeof(MapTriggerView);
	}

	public virtual void OnInit(MapSystem.MapCentext context, MapTrigger trigger)
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnDestroy()
	{
	}

	protected void AddListener(string name, TriggerAction triggerAction, Action<MapSystem.MapCentext, MapRunner> listener)
	{
		if (!_funcMapping.ContainsKey(name))
		{
			_funcMapping[name] = new Dictionary<int, Action<MapSystem.MapCentext, MapRunner>>();
		}
		// Each name and action holds one callback, so a later registration replaces the earlier
		// one.
		_funcMapping[name][(int)triggerAction] = listener;
	}

	protected void AddPlayerListener(TriggerAction triggerAction, Action<MapSystem.MapCentext, MapRunner> listener)
	{
		AddListener("Player", triggerAction, listener);
	}

	public void TryRunAction(TriggerAction triggerAction, MapSystem.MapCentext context, MapRunner runner)
	{
		var name = runner.Name;
		if (_funcMapping.ContainsKey(name) && _funcMapping[name].ContainsKey((int)triggerAction))
		{
			try
			{
				// Exceptions from a callback are logged and do not propagate to the caller.
				_funcMapping[name][(int)triggerAction](context, runner);
			}
			catch (Exception message)
			{
				Debug.LogError("[MapTriggerModelBase] " + message);
			}
		}
	}

	public virtual string GetDescription()
	{
		return string.Empty;
	}

	public virtual string GetName(string OrinName)
	{
		return GetRealName(OrinName);
	}

	private string GetRealName(string OrinName)
	{
		// Example: "A_B-C (1)" becomes "B-C (1)", then "C (1)", then "C ", and after trimming "C";
		// each split keeps only one segment.
		if (OrinName.Contains("_"))
		{
			OrinName = OrinName.Split('_')[1];
		}
		if (OrinName.Contains("-"))
		{
			OrinName = OrinName.Split('-')[1];
		}
		if (OrinName.Contains("("))
		{
			OrinName = OrinName.Split('(')[0];
		}
		OrinName = OrinName.Trim();
		return GetLocalizedName(OrinName);
	}

	public virtual string GetRegionType()
	{
		return string.Empty;
	}

	public static string GetLocalizedName(string name)
	{
		// Outside play mode the cleaned name is returned without localization.
		if(Application.isPlaying)
		{
			return MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("LocalizedMap",name, Singleton<Localization>.Instance.RawLanguage);
		}
		return name;
	}
}
