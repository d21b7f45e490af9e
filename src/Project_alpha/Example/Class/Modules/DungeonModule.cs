/*
 * Builds a localized description for a city module tied to a dungeon, choosing a size label from
 * that dungeon's row count.
 */
using Game.Modules;
using IxraTor.Attributions;

[System.Serializable]
[EditorName("地牢")]
public class DungeonModule : CityModule
{
    [EditorName("地牢ID")] public int dungeonID;

    public override string GetDescription()
    {
        string dungeonScale = "";

        // The checks run from largest down, so 18 rows is labelled medium; 10 or fewer rows gets
        // no label, leaving the formatted hint with an empty slot.
        if (DungeonFunc.GetDungeonRowCount(dungeonID) > 20)
            dungeonScale = IxraTor.Utilities.Singleton<Localization>.Instance.GetText("DungeonCityManager_LargeScale");
        else if (DungeonFunc.GetDungeonRowCount(dungeonID) > 15)
            dungeonScale = IxraTor.Utilities.Singleton<Localization>.Instance.GetText("DungeonCityManager_MediumScale");
        else if (DungeonFunc.GetDungeonRowCount(dungeonID) > 10)
            dungeonScale = IxraTor.Utilities.Singleton<Localization>.Instance.GetText("DungeonCityManager_SmallScale");

        return string.Format(IxraTor.Utilities.Singleton<Localization>.Instance.GetText("DungeonCityManager_HintDundeonScale"), dungeonScale);
    }
}
