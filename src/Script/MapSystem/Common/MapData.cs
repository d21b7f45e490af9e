/*
 * Holds the saved state of one map: its size, type, name, triggers and runners, plus a record of
 * which triggers each runner is inside. Lookups scan the lists in order. The three RunnerInTrigger
 * methods share one pattern. They create the list if it is missing, and they detect a runner with
 * no entry by the default pair's null Value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MapData
{
	[NonSerialized]
	public int MaxTriggerId;

	[SerializeField]
	public Vector2 MapSize;

	[SerializeField]
	public List<MapTrigger> TriggerList;

	[SerializeField]
	public List<MapRunner> RunnerList;

	[SerializeField]
	public MapTypeEnum mapType;

	[SerializeField]
	public string mapName;

	[SerializeField]
	public List<KeyValuePair<int, List<int>>> RunnerInTrigger = new List<KeyValuePair<int, List<int>>>();

	[NonSerialized]
	public Dictionary<string, string> addtionalData;

	public MapRunner GetPlayer()
	{
		// Returns the first runner named exactly "Player"; Find yields the type's default when
		// none matches.
		return RunnerList.Find((MapRunner r) => r.Name == "Player");
	}

	public MapTrigger GetTrigger(int id)
	{
		return TriggerList.Find((MapTrigger t) => t.Id == id);
	}

	public void RecordRunnerInTrigger(int runner, int triggerId)
	{
		if (RunnerInTrigger == null)
		{
			RunnerInTrigger = new List<KeyValuePair<int, List<int>>>();
		}
		var keyValuePair = RunnerInTrigger.Find((KeyValuePair<int,List<int>> p) => p.Key == runner);
		// Find returns a default pair with a null Value when the runner has no entry yet, so one
		// is added here.
		if (keyValuePair.Value == null)
		{
			keyValuePair = new KeyValuePair<int, List<int>>(runner, new List<int>());
			RunnerInTrigger.Add(keyValuePair);
		}
		// Entering the same trigger again keeps a single copy of its id.
		if (!keyValuePair.Value.Contains(triggerId))
		{
			keyValuePair.Value.Add(triggerId);
		}
	}

	public void RecordRunnerExitTrigger(int runner, int triggerId)
	{
		if (RunnerInTrigger == null)
		{
			RunnerInTrigger = new List<KeyValuePair<int, List<int>>>();
		}
		var keyValuePair = RunnerInTrigger.Find((KeyValuePair<int, List<int>> p) => p.Key == runner);
		// The pair made here is never added to the list, so for an unknown runner the removal
		// below does nothing.
		if (keyValuePair.Value == null)
		{
			keyValuePair = new KeyValuePair<int, List<int>>(runner, new List<int>());
		}
		keyValuePair.Value.Remove(triggerId);
	}

	public bool RunnerIsInTrigger(int runner, int triggerId)
	{
		if (RunnerInTrigger == null)
		{
			RunnerInTrigger = new List<KeyValuePair<int, List<int>>>();
		}
		var keyValuePair = default(KeyValuePair<int, List<int>>);
		for (int i = 0; i < RunnerInTrigger.Count; i++)
		{
			if (RunnerInTrigger[i].Key == runner)
			{
				keyValuePair = RunnerInTrigger[i];
				break;
			}
		}
		// Asking about an unknown runner adds an empty entry for it as a side effect and returns
		// false.
		if (keyValuePair.Value == null)
		{
			keyValuePair = new KeyValuePair<int, List<int>>(runner, new List<int>());
			RunnerInTrigger.Add(keyValuePair);
		}
		return keyValuePair.Value.Contains(triggerId);
	}
}
