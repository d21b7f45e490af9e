/*
 * Shows a panel that lists JSON save files, in save mode or load mode, and lets the player delete,
 * overwrite, create or load saves. OnDisplay takes a boxed bool that picks the mode, wires the
 * toggles and calls InitDatas. InitDatas rebuilds every list item from the files that
 * Data.Instance returns, reading the map, time, hero portraits and version out of the
 * underscore-separated file name. Each delete or save callback calls InitDatas again so the list
 * stays in step with the disk. Loading shows a mask, preloads items, then a coroutine clears the
 * data, loads the file and closes the panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using IxraTor.Core;
using IxraTor.Res;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using App.Common;

public class SavedataPanelUI : UIBase
{
    /// <summary>
    /// True when the panel opened in save mode: it shows SaveBtn and NewSaveBtn and hides LoadBtn
    /// and FastLoadBtn.
    /// </summary>
    bool IsSave;
    /// <summary>
    /// Name of the listed file with the latest LastWriteTime, taken over all matching files
    /// whatever the Auto filter; InitDatas does not reset it when no files match.
    /// </summary>
    string NewestFile = "";

    /// <summary>
    /// When true, only files whose names contain "Auto" (case-sensitive) get list items.
    /// </summary>
    bool showAuto = false;

    /// <summary>
    /// True when InitDatas found at least one matching file; FaseLoad checks it before it loads
    /// NewestFile.
    /// </summary>
    bool AutoLoadCompatibility;
    /// <summary>
    /// Each listener is removed before it is added so that reopening the panel does not stack
    /// duplicate handlers. The AutoSave preference defaults to 1 (enabled) when unset. args must be
    /// a boxed bool, or the cast throws.
    /// </summary>
    public override void OnDisplay(object args)
    {
        CollectObject();
        Get<Toggle>("AutoSave").isOn = PlayerPrefs.GetInt("EnableAutoSave", 1) == 1;
        Get<Toggle>("AutoSave").onValueChanged.RemoveAllListeners();
        Get<Toggle>("AutoSave").onValueChanged.AddListener((value) =>
        {
            PlayerPrefs.SetInt("EnableAutoSave", value ? 1 : 0);
        });

        Get<Toggle>("ShowAutoSave").onValueChanged.RemoveAllListeners();
        Get<Toggle>("ShowAutoSave").onValueChanged.AddListener(value =>
        {
            showAuto = value;
            InitDatas();
        });

        base.OnDisplay(args);
        IsSave = (bool)args;
        // showAuto is read from the toggle's current state because its listener only fires on
        // later changes.
        showAuto = Get<Toggle>("ShowAutoSave").isOn;
        InitDatas();
    }
    void InitDatas()
    {
        _gos["Mask2"].GetComponent<Image>().enabled = false;
        _gos["Mask2Text"].GetComponent<Text>().enabled = false;
        var names = new List<string>();
        var date = new List<string>();
        var path = Application.persistentDataPath;
        var newestTime = System.DateTime.MinValue;
        if (System.IO.Directory.Exists(path))
        {
            var files = Data.Instance.Files();
            var reverseFiles = Data.Instance.SortFiles(files);
            for (int i = 0; i < reverseFiles.Count; i++)
            {
                // Only names that end in ".json" and contain an underscore are listed; the
                // split-by-underscore parsing below relies on this.
                if (reverseFiles[i].Name.EndsWith(".json") && reverseFiles[i].Name.Contains("_"))
                {
                    names.Add(reverseFiles[i].Name);
                    date.Add(GetStringfromDataTime(reverseFiles[i].LastWriteTime));
                    if(reverseFiles[i].LastWriteTime > newestTime)
                    {
                        NewestFile = reverseFiles[i].Name;
                        newestTime = reverseFiles[i].LastWriteTime;
                    }
                }
            }
        }
        // Removes the items from the previous build before new ones are created.
        foreach (Transform item in _gos["ItemContent"].transform)
        {
            Destroy(item.gameObject);
        }
        if(names.Count > 0)
        {
            AutoLoadCompatibility = true;
        }
        else
        {
            AutoLoadCompatibility = false;
        }
        for (int i = 0; i < names.Count; i++)
        {
            // TextName and Compatibility are declared inside the loop, so each button lambda
            // captures the values for its own file.
            var TextName = names[i];
            bool Compatibility = false;
            
            if (!showAuto || TextName.Contains("Auto"))
            {

                var item = UnityEngine.Object.Instantiate(
                    ResourceManager.Instance.Load<GameObject>("Prefabs/UI/SaveDataItem"),
                    _gos["ItemContent"].transform
                );

                for (int y = 0; y < 4; y++)
                {
                    // Hides all four portrait slots with zero alpha; only the slots filled below
                    // are made visible again.
                    item.transform.Find($"ImgSet/Image ({y})").GetComponent<Image>().color = new Color(1, 1, 1, 0); ;
                }
      
                string saveTitle = "";
                // "auto" (lowercase) marks a quick save and "Auto" an auto save; a name containing
                // both gets the auto-save title because that assignment runs second.
                if (TextName.Contains("auto"))
                    saveTitle = Localization.Instance.GetText("SavedataPanelUI_QuickSave");
                if (TextName.Contains("Auto"))
                    saveTitle = Localization.Instance.GetText("SavedataPanelUI_AutoSave");

                // The first name segment is the map and the second holds two values split on 'A',
                // e.g. "3_12A5_..." gives map "3" and time values "12" and "5".
                item.transform.Find("SaveData/Map").GetComponent<Text>().text = Localization.Instance.Format("SavedataPanelUI_MapTitle", TextName.Split('_')[0]);
                item.transform.Find("SaveData/Time").GetComponent<Text>().text = Localization.Instance.Format("SavedataPanelUI_TimeTitleDH", TextName.Split('_')[1].Split('A')[0], TextName.Split('_')[1].Split('A')[1]);
                item.transform.Find("SaveData/SaveType").GetComponent<Text>().text = saveTitle;
                item.transform.Find("Time").GetComponent<Text>().text = date[i];
                // Names with more than three segments carry a version in the fourth segment and
                // hero sprite names in the third; other names get the version-mismatch text and
                // are loaded with the second confirm message.
                if (TextName.Split('_').Length > 3)
                {
                    Compatibility = true;
                    item.transform.Find("Version").GetComponent<Text>().text = Localization.Instance.GetText("SavedataPanelUI_Version") + TextName.Split('_')[3]+ "  "+ DataState(TextName.Split('_')[3]);

                    // Shows at most four portraits and one fewer than the 'B' pieces, e.g.
                    // "h1Bh2B" splits to ["h1","h2",""] and shows h1 and h2.
                    for (int s = 0, j = Mathf.Min(TextName.Split('_')[2].Split('B').Length - 1, 4); s < j; s++)
                    {
                        item.transform.Find($"ImgSet/Image ({s})").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + TextName.Split('_')[2].Split('B')[s]);
                        item.transform.Find($"ImgSet/Image ({s})").GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    }

                }
                else
                {
                    item.transform.Find("Version").GetComponent<Text>().text = Localization.Instance.GetText("SavedataPanelUI_VersionNotSame");
                }

                // The map segment must parse as an int, or int.Parse throws and the rest of the
                // list is not built.
                item.transform.Find("Image").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Img/Screen/" + int.Parse(TextName.Split('_')[0]));

                item.transform.Find("DelBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                item.transform.Find("DelBtn").GetComponent<Button>().onClick.AddListener(() => { DeleteFile(TextName); });
                // Quick saves (lowercase "auto") cannot be overwritten even in save mode.
                item.transform.Find("SaveBtn").gameObject.SetActive(IsSave && !TextName.Contains("auto"));
                item.transform.Find("SaveBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                item.transform.Find("SaveBtn").GetComponent<Button>().onClick.AddListener(() => { SaveFile(TextName); });
                item.transform.Find("LoadBtn").gameObject.SetActive(!IsSave);
                item.transform.Find("LoadBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                item.transform.Find("LoadBtn").GetComponent<Button>().onClick.AddListener(() => { LoadFile(TextName, Compatibility); });
            }
        }
        _gos["NewSaveBtn"].SetActive(IsSave);
        _gos["NewSaveBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["NewSaveBtn"].GetComponent<Button>().onClick.AddListener(() => { SaveNewFile(); });
        _gos["FastLoadBtn"].SetActive(!IsSave);
        _gos["FastLoadBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["FastLoadBtn"].GetComponent<Button>().onClick.AddListener(()=> { FaseLoad(); });
        _gos["CloseBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["CloseBtn"].GetComponent<Button>().onClick.AddListener(() => { Close(); });

    }
    /// <summary>
    /// 根据存档的版本的新旧返回提示
    /// </summary>
    string DataState(string VersionText)
    {
        if(VersionText == Data.Instance.CurrentVersion)
        {
            return "";
        }
        else if(VersionText == Data.Instance.LastVersion)
        {
            return Localization.Instance.GetText("SavedataPanelUI_NotCurrentVersion1");
        }
        else
        {
            return Localization.Instance.GetText("SavedataPanelUI_NotCurrentVersion2");
        }
    } 
    /// <summary>
    /// Loads NewestFile straight away, with no confirm dialog, and returns true; with no files it
    /// shows an error dialog and returns false.
    /// </summary>
    public bool FaseLoad()
    {
        if (AutoLoadCompatibility)
        {
            LoadFile(NewestFile);
            return true;
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", (int)WindowLayer.FUNCTION, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("Data_LoadWrong"), null, "Common_Confirm", "Common_Cancel", () => { }));
            return false;
        }

    }
    /// <summary>
    /// The file is deleted only when the player confirms, after which the list is rebuilt.
    /// </summary>
    void DeleteFile(string filename)
    {
        MonoSingleton<UIManager>.Instance.Open(
            "DialogWindowUI",
            (int)WindowLayer.FUNCTION,
            "",
            new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Localization.Instance.GetText("SavedataPanelUI_DeleteConfirm"),
                null,
                "Common_Confirm",
                "Common_Cancel",
                () =>
                {
                    Data.Instance.DeleteFile(filename);
                    InitDatas();
                }
            )
        );
    }
    /// <summary>
    /// On confirmation the old file is deleted and the current state is written under a freshly
    /// built name (CurrentMap + "_" + GetFileName()), so the new entry need not keep the old name.
    /// </summary>
    void SaveFile(string filename)
    {
        MonoSingleton<UIManager>.Instance.Open(
            "DialogWindowUI",
            (int)WindowLayer.FUNCTION,
            "",
            new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Localization.Instance.GetText("SavedataPanelUI_OverrideConfirm"),
                null,
                "Common_Confirm",
                "Common_Cancel",
                () =>
                {
                    Data.Instance.DeleteFile(filename);
                    Data.Instance.SaveToFile(Data.Instance.CurrentMap + "_" + Data.Instance.GetFileName()+".json");
                    
                    InitDatas();
                }
            )
        );

    }
    /// <summary>
    /// Writes at once with no confirm dialog, using the same name format as SaveFile.
    /// </summary>
    void SaveNewFile()
    {
        Data.Instance.SaveToFile(Data.Instance.CurrentMap + "_" + Data.Instance.GetFileName()+".json");
        InitDatas();
    }
    /// <summary>
    /// Compatibility only chooses between the two confirm messages; both paths load the same way.
    /// </summary>
    void LoadFile(string filename, bool Compatibility)
    {
        MonoSingleton<UIManager>.Instance.Open(
             "DialogWindowUI",
             (int)WindowLayer.FUNCTION,
             "",
             new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Compatibility ? Localization.Instance.GetText("SavedataPanelUI_LoadConfirm1") : Localization.Instance.GetText("SavedataPanelUI_LoadConfirm2"),
                null,
                "Common_Confirm",
                "Common_Cancel",
                () =>
                {
                    LoadFile(filename);
                }
            )
        );
    }
    /// <summary>
    /// Turns on the masks that InitDatas hides, then starts the game coroutine once
    /// PreLoadAllUGCItem calls back.
    /// </summary>
    void LoadFile(string filename)
    {
        _gos["Mask2"].GetComponent<Image>().enabled = true;
        _gos["Mask2Text"].GetComponent<Text>().enabled = true;
        Data.Instance.PreLoadAllUGCItem(() => { StartCoroutine(StartGame(filename)); });
    }

    /// <summary>
    /// Year, month and day are not padded, while hour and minute are padded to two digits, e.g.
    /// hour 9 and minute 5 give "09:05".
    /// </summary>
    string GetStringfromDataTime(System.DateTime dateTime)
    {
        return dateTime.Year + "." + dateTime.Month + "." + dateTime.Day + " " + dateTime.Hour.ToString().PadLeft(2, '0') + ":" + dateTime.Minute.ToString().PadLeft(2, '0');
    }
    /// <summary>
    /// Waits one frame, clears the existing data before loading the chosen file, then closes the
    /// panel.
    /// </summary>
    IEnumerator StartGame(string filename)
    {
        yield return 0;

        Data.Instance.ClearAll();
        Data.Instance.LoadFromFile(filename);

        Close();

    }

    /// <summary>
    /// Closes the panel through the UIManager instance rather than destroying it directly.
    /// </summary>
    void Close()
    {
        MonoSingleton<UIManager>.Instance.Close(this);
    }
}
