/*
 * Declares state-scene control: a command state by name, integer parameters stored under names and
 * keys, and current city and event ids.
 */
using System.Collections.Generic;
using UnityEngine;

public interface  IStateSceneManager
    {
    StateSceneResult ParamsResult
    {
        get;
    }

    string GetCommandState();
    void ChangeCommandState(string name);
    void GetEnableCommand(List<CommandButtonInfo> enableCommands);
    /// <summary>
    /// key defaults to an empty string for both setting and removing.
    /// </summary>
    void SetParams(string name, int value, string key = "");
    bool RemoveParams(string name, string key = "");
    int GetCityId();
    void SetCityId(int id);

    int GetEventId();
    void SetEventId(int eventId);
    /// <summary>
    /// Returns whether the name was found and hands the value back through out.
    /// </summary>
    bool TryGetParams(string name, out int value);

    void CheckUpdateCommand();
}
