/*
 * Keeps achievement unlock flags and player statistics in a JSON file under the persistent data
 * folder. Init loads that file when it exists, then merges in every key from the "Archivement"
 * table that the file lacks. If loading throws, the data is rebuilt from the table and written
 * back; with no file, it is rebuilt but not saved.
 */
using UnityEngine;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;
using System.IO;
using System;
using App.Common;

partial class ArchivementMono : MonoSingleton<ArchivementMono>
{
    public class ArchivementGlobalData
    {
        /// <summary>
        /// Keyed by table key; InitArchive adds only missing keys, so keys already present are not
        /// added again.
        /// </summary>
        public Dictionary<string, Archive> AllArchives = new Dictionary<string, Archive>();
        public PlayerStatus PlayerStatus = new PlayerStatus();

    }
    public class Archive
    {
        /// <summary>
        /// Starts false for every entry InitArchive creates.
        /// </summary>
        public bool Unlock;
        public string Name 
        {
            get
            {
                // Read from the table on each access, so it follows the current table text rather
                // than anything saved.
                return Data.Instance.TableAgent.GetString("Archivement", Key, "Name");
            }
        }
        public string Description
        {
            get
            {
                return Data.Instance.TableAgent.GetString("Archivement", Key, "Description");
            }
        }
        public string Key;
        public string Image;
        public string Func;
    }
    public class PlayerStatus
    {
        public float Distance;
        public int FoodConsume;
        public int EnemyDefeat;
        public int PeopleCount;
        public int PeopleRecruit;
        public int Recipe;
        public int FoodFail;
        public int RoadPlan;
        public int RoadBuild;
        public float RoadDistance;
        public int DungeonEnter;
        public int DungeonReward;
        public int DungeonSmall;
        public int DungeonMiddle;
        public int DungeonLarge;
    }
}
public partial class ArchivementMono
{
    /// <summary>
    /// Appended directly to persistentDataPath, which is why it starts with a slash.
    /// </summary>
    string FileName = "/Archive.json";
    public ArchivementGlobalData archivementGlobalData;
    public void Init()
    {      
            
        if (HasFile())
        {
            try
            {
                LoadArchiveData();
                InitArchive(false);
            }     
            catch (Exception e)
            {
                Debug.LogException(e);
                // Discards whatever was loaded and overwrites the unreadable file with fresh
                // locked entries.
                InitArchive(true);
                
                SaveArchiveData();
            }
        }
        else
        {
            // Nothing is written here; the file appears only on a later SaveArchiveData call.
            InitArchive(true);
        }
    }
    /// <summary>
    /// With AllInit false, loaded entries keep their state: a save holding A unlocked plus a table
    /// with A and B gives A unlocked and B locked.
    /// </summary>
    void InitArchive(bool AllInit = true)
    {
        if (AllInit) archivementGlobalData = new ArchivementGlobalData();
        List<string> Keys = Data.Instance.TableAgent.CollectKey1("Archivement");
        for (int i = 0; i < Keys.Count; i++)
        {
            if (!archivementGlobalData.AllArchives.ContainsKey(Keys[i]))
            {
                Archive archive = new Archive();
                archive.Unlock = false;
                archive.Key = Keys[i];
                archive.Image = Data.Instance.TableAgent.GetString("Archivement", Keys[i], "Image");
                archive.Func = Data.Instance.TableAgent.GetString("Archivement", Keys[i], "Func");
                archivementGlobalData.AllArchives.Add(Keys[i], archive);
            }
        }

    }
    public bool HasFile()
    {
        return System.IO.File.Exists(UnityEngine.Application.persistentDataPath + FileName);
    }
    /// <summary>
    /// Linear scan comparing each Key; an unknown ID returns false.
    /// </summary>
    public bool HasArchive(string ArchiveID)
    {
        foreach (var item in ArchivementMono.Instance.archivementGlobalData.AllArchives.Values)
        {
            if (item.Key == ArchiveID) return item.Unlock;
        }
        return false;
    }

    public void SaveArchiveData()
    {
        // The hint is dispatched before the file is written.
        MessageManager.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(Localization.Instance.GetText("ArchivementMono_DataSync")));

        string JsonData = JsonUtil.Serialize(archivementGlobalData, true);
        System.IO.File.WriteAllText(UnityEngine.Application.persistentDataPath + FileName, JsonData);
    }
    public void LoadArchiveData()
    {

        string Data = System.IO.File.ReadAllText(UnityEngine.Application.persistentDataPath + FileName);
        archivementGlobalData = JsonUtil.Deserialize<ArchivementGlobalData>(Data);
        if (archivementGlobalData == null) 
        { 
            // On confirm, InitArchive runs with its default true, rebuilding all entries, then
            // saves over the file.
            UIManager.Instance.Open("DialogWindowUI", 9, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("ArchivementMono_DataAlert"), null, "Common_Confirm",

            () =>
            {
                InitArchive();
                SaveArchiveData();
            }));
            

        }


    }
    public Archive GetArchive(String name)
    {
        // The indexer throws KeyNotFoundException for unknown names, unlike HasArchive.
        return archivementGlobalData.AllArchives[name];
    }


}
