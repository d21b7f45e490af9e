/*
 * Builds the mod browser screen from mod folders in a local ModsUpload directory and from paths
 * reported by the platform's item API, then lists them as rows with preview icons, names and an
 * enable toggle. OnDisplay loads the saved ignore list, scans both sources into ModInfos and fills
 * the rows; item details arrive later through a ModMsg handler and refresh the rows. Selecting a
 * row sets _currentMod, which the description panel, upload form, enable toggle and start-map
 * button all act on. Closing stops pending icon loads, destroys the created sprites and saves the
 * ignore list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Attributes;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.Networking;

public class ModUI : UIBase
{
    [ChildComponentBind("Gruop")] 
    Transform _itemGroup;
    /// <summary>
    /// Order matches the row children under _itemGroup: InitItem reads ModInfos[index] for row
    /// index, and LoadTexture is given ModInfos.Count just before Add, which is the new entry's
    /// position.
    /// </summary>
    List<ModInfo> ModInfos = new List<ModInfo>();

    [ChildValueBind("ShowDescription", "activeSelf")]
    bool _showDescription;
    
    [ChildValueBind("NoPreviewTip", "activeSelf")]
    bool _showNoPreviewTip;
    
    [ChildValueBind("UploadUI", "activeSelf")]
    bool _showUploadUI;

    [ChildValueBind("ShowUploadUIBtn", "activeSelf")]
    bool _showShowUploadUIBtn;

    [ChildValueBind("UploadMask", "activeSelf")]
    bool _showUploadMask;

    [ChildValueBind("EnableCheckmark", "activeSelf")]
    bool _enableCheckmark = true;

    [ChildValueBind("Description", "text")]
    string _description = "";

    [ChildComponentBind("DescriptionIcon")]
    Image _descriptionIcon;

    /// <summary>
    /// Taken from the panel's sprite on first display; OnShowUploadUIClick compares against it to
    /// tell that the selected mod has no loaded preview.
    /// </summary>
    Sprite _defaultDescriptionIcon;

    [ChildComponentBind("UploadUIImage")]
    Image _uploadUIImage;

    /// <summary>
    /// Filled by InitItem with each row's Icon image, keyed by the same index as ModInfos, so
    /// LoadTexture can assign the finished sprite to the matching row.
    /// </summary>
    Dictionary<int, Image> _imageCache = new Dictionary<int, Image>();

    [ChildValueBind("ShowUploadUIBtn", "onClick")]
    private Action _onShowUploadUIClick;

    [ChildValueBind("StartExtraMapBtn", "onClick")]
    private Action _onStartExtraMapClick;

    
    [ChildValueBind("OpenBtn", "activeSelf")]
    bool _showOpenBtn;
    
    [ChildValueBind("OpenBtn", "onClick")]
    private Action _openBtnClick;

    [ChildValueBind("UploadBtn", "onClick")]
    private Action _onUploadClick;
    
    [ChildValueBind("OpenBtnMain", "onClick")]
    private Action _onOpenBtnMain;

    [ChildValueBind("CancelBtn", "onClick")]
    private Action _onCancelBtnClick;

    [ChildValueBind("Close", "onClick")]
    private Action _onCloseClick;

    [ChildValueBind("WarnBtn", "onClick")]
    private Action _onWarnClick;

    [ChildValueBind("EnableBtn", "onClick")]
    private Action _onEnableBtnClick;

    [ChildComponentBind("NameInputField")] 
    InputField _nameInputField;
    
    [ChildComponentBind("DescriptionInputField")] 
    InputField _descriptionInputField;
    
    ModInfo _currentMod;

    /// <summary>
    /// Holds folder names (the last segment of ModInfo.Path) of disabled mods; loaded in OnDisplay,
    /// edited by the enable toggle and saved in OnClose.
    /// </summary>
    List<string> _ignoreModList;
    /// <summary>
    /// The ignore list is loaded before LoadLocalModInfos and RefreshItem because InitItem calls
    /// IsEnable, which reads it. OnClickItem(-1, null) clears every row highlight without selecting
    /// a mod.
    /// </summary>
    public override void OnDisplay(object args)
    {
        ModInfos.Clear();
        if (!_defaultDescriptionIcon)
        {
            _defaultDescriptionIcon = _descriptionIcon.sprite;
        }

        _ignoreModList = ResourceManager.GetIgnoreList();
        LoadLocalModInfos();
        RefreshItem();

        _onCloseClick = OnCloseClick;
        _onWarnClick = OnWarnClick;
        _onUploadClick = OnUploadClick;
        _onOpenBtnMain = OnOpenBtnMain;
        _onShowUploadUIClick = OnShowUploadUIClick;
        _onStartExtraMapClick = OnStartExtraMapClick;
        _openBtnClick = OpenBtnClick;
        _onCancelBtnClick = OnCancelBtnClick;
        _onEnableBtnClick=OnEnableBtnClick;
        
        _showDescription = false;
        OnClickItem(-1, null);
    }

    void RefreshItem()
    {
        // InitItem receives an index into ModInfos and the row transform for it, so the row count
        // follows ModInfos.Count.
        Utils.IteratorChild(_itemGroup, ModInfos.Count, InitItem);
    }

    protected override void OnRegisterHandler()
    {
        base.OnRegisterHandler();
        // These three messages drive the asynchronous parts of the screen: incoming item details,
        // and the start and result of an upload.
        Singleton<MessageManager>.Instance.Get<ModMsg>(true).RegisterHandler(ModMsg.ReceiveModDetails, OnReceiveModDetails);
        Singleton<MessageManager>.Instance.Get<ModMsg>(true).RegisterHandler(ModMsg.StartUpload,OnModUploadStart);
        Singleton<MessageManager>.Instance.Get<ModMsg>(true).RegisterHandler(ModMsg.UploadFinish,OnModUploadFinish);
    }

    void OnModUploadStart(object sender, EventArgs e)
    {
        _showUploadMask = true;
        CommitValue();
    }

    /// <summary>
    /// On success the screen closes and reopens itself, so OnClose saves state and OnDisplay
    /// rescans everything with the new data. On failure only the mask is lifted so the form can be
    /// used again.
    /// </summary>
    void OnModUploadFinish(object sender, EventArgs e)
    {
        if ((e as ModUploadResArg).Success)
        {
            _showUploadUI = false;
            CommitValue();
            MonoSingleton<UIManager>.Instance.Close(this, "");
            MonoSingleton<UIManager>.Instance.Open("ModUI", 2, "", null);
        }
        else
        {
            _showUploadMask = false;
            CommitValue();
        }
    }

    /// <summary>
    /// Each loaded mod takes the first detail whose FileId matches its own; mods with no match keep
    /// their current Detail, which for id-only mods stays null and keeps the row on the loading
    /// text.
    /// </summary>
    void OnReceiveModDetails(object sender, EventArgs e)
    {
        var list = (e as ModDetailsArg).List;

        foreach (var mod in ModInfos)
        {
            var target = list.Find(d => d.FileId == mod.FileId);
            if (target != null)
            {
                mod.Detail = target;
            }
        }

        RefreshItem();
    }

    /// <summary>
    /// Both fields must be non-empty. An empty FileId means the mod has no id file yet, so a new
    /// item is created; otherwise the existing item is updated. _currentMod.Detail must be non-null
    /// here, as OnShowUploadUIClick already reads it.
    /// </summary>
    void OnUploadClick()
    {
        if (!string.IsNullOrEmpty(_nameInputField.text)
            && !string.IsNullOrEmpty(_descriptionInputField.text))
        {
            _currentMod.Detail.Name = _nameInputField.text;
            _currentMod.Detail.Description = _descriptionInputField.text;

            if (string.IsNullOrEmpty(_currentMod.FileId))
            {
                MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().CreateUGCItem(_currentMod);
            }
            else
            {
                MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().UpdateUGCItem(_currentMod);
            }

            CommitValue();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("ModUIScript_InputName"), null, "Common_Confirm", null, -1));
        }
    }

    List<string> GetUGCItems()
    {
        return MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().CheckAllUGCItemPath();
    }

    void InitItem(int index, Transform trans)
    {
        ModInfo info =  ModInfos[index];
        int workerIndex = index;
       
        if (info.Detail != null)
        {
            // Local mods get a grey localized suffix after the name; until details arrive a
            // loading text is shown instead.
            trans.GetComponentInChildren<Text>().text = info.IsLocal ? info.Detail.Name + "    <color=#666666>" + Singleton<Localization>.Instance.GetText("ModUIScript_Local") + "</color>" : info.Detail.Name;
        }
        else
        {
            trans.GetComponentInChildren<Text>().text = Singleton<Localization>.Instance.GetText("ModUIScript_Loading");
        }
        
        // Disabled mods (folder name in the ignore list) are drawn grey; OnEnableBtnClick calls
        // RefreshItem so this updates after a toggle.
        trans.GetComponentInChildren<Text>().color = IsEnable(info) ? Color.white : Color.gray;
        Utils.SetListener(trans.GetComponentInChildren<Button>().onClick, () => { OnClickItem(workerIndex, info); });
        // Keeps the highlight on the selected mod when rows are rebuilt, for example after details
        // arrive.
        trans.GetComponent<Image>().color = info == _currentMod ? Color.white : Color.clear;
        _imageCache[index] = trans.Find("Icon").GetComponent<Image>();
    }

    void OnClickItem(int index, ModInfo info)
    {
        // Highlights by child position, so an index of -1 matches no row and clears them all.
        for (int i = 0; i < _itemGroup.childCount; i++)
        {
            _itemGroup.GetChild(i).GetComponent<Image>().color = i == index ? Color.white : Color.clear;
        }

        if (info != null)
        {
            ShowDescription(info);
            ShowMapInfo(info);
        }
    }

    /// <summary>
    /// Compares only the last path segment, e.g. a Path ending in "ModsUpload/MyMod" is disabled
    /// when "MyMod" is in the list.
    /// </summary>
    bool IsEnable(ModInfo info)
    {
        return !_ignoreModList.Exists(p=> Path.GetFileName(info.Path) == p);
    }

    void ShowDescription(ModInfo info)
    {
        // The name and description are shown only for mods that have both details and a FileId; a
        // local folder without an id falls back to the localized no-description text and hides the
        // page button.
        if (info.Detail != null && !string.IsNullOrEmpty(info.FileId))
        {
            _description = string.Format("{0}\n\n{1}", info.Detail.Name, info.Detail.Description);
            _showOpenBtn = true;
        }
        else
        {
            _description = string.Format(Singleton<Localization>.Instance.GetText("ModUIScript_NoDiscription"));
            _showOpenBtn = false;
        }

        if (info.Detail != null)
        {
            _showShowUploadUIBtn = info.Detail.IsOwner;
        }
        else
        {
            _showShowUploadUIBtn = false;
        }

        if (!info.IsLocal)
        {
            _showShowUploadUIBtn = false;
        }

        _showShowUploadUIBtn = false;
        
        if (info.IconSprite)
        {
            _descriptionIcon.sprite = info.IconSprite;
        }
        else
        {
            _descriptionIcon.sprite = _defaultDescriptionIcon;
        }

        _showDescription = true;

        // Set here so the upload form, page button, enable toggle and start-map button act on this
        // mod.
        _currentMod = info;

        _enableCheckmark = IsEnable(info);
        
        CommitValue();

    }
    
    
    void ShowMapInfo(ModInfo info)
    {
        // The start button and map rows appear only when the mod has at least one parsed map; e.g.
        // maps [1, 3] produce two rows, each the localized map label followed by 1 and 3.
        this.Get<Button>("StartExtraMapBtn").gameObject.SetActive(info.modMapInfo != null && info.modMapInfo.maps.Count > 0 );
        if (info.modMapInfo!=null &&  info.modMapInfo.maps.Count > 0)
        {
            Utils.IteratorChild(this.Get<Transform>("MapGruop"),info.modMapInfo.maps.Count,(i,trans)=>{
                trans.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("ModUIScript_Map") + info.modMapInfo.maps[i];
            });
        }
        else
        {
            // Passing a count of zero is used to empty the map list when the mod has no maps.
            Utils.IteratorChild(this.Get<Transform>("MapGruop"),0,(i,trans)=>{
            });
        }
    }

    /// <summary>
    /// Local folders are read first, each as a local mod named after its folder, then the
    /// platform's item paths as non-local mods with no fallback name. The relative "ModsUpload"
    /// path resolves against the process working directory.
    /// </summary>
    void LoadLocalModInfos()
    {
        var dir = new DirectoryInfo("ModsUpload");
        
        if (dir.Exists)
        {
            var dirs = dir.GetDirectories();

            for (int i = 0; i < dirs.Length; i++)
            {
                LoadModInfos(dirs[i].FullName, dirs[i].Name,true);
            }
        }
        
        var paths = GetUGCItems();
        for (int i = 0; i < paths.Count; i++)
        {
            LoadModInfos(paths[i],"",false);
        }

        List<string> ids = new List<string> ();
        for (int i = 0; i < ModInfos.Count; i++)
        {
            if (!string.IsNullOrEmpty(ModInfos[i].FileId))
            {
                ids.Add(ModInfos[i].FileId + "");
            }
        }

        // All known ids go out in one query; the answer comes back through ReceiveModDetails.
        if (ids.Count > 0)
        {
            MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().QueryAllItemDetail(ids);
        }
    }

    /// <summary>
    /// A non-empty id.txt gives a mod with a FileId and no Detail until the query answers. A
    /// missing, empty or unreadable id file (read errors are swallowed) gives a local, owned mod
    /// named backupName, even when isLocal was false.
    /// </summary>
    void LoadModInfos(string path,string backupName = "",bool isLocal = false)
    {
        var idFilePath = Path.Combine(path, ModInfo.IdFile);

        bool findId = false;
        ModInfo info = null;
        if (File.Exists(idFilePath))
        {
            try
            {
                var id = File.ReadAllText(idFilePath);
                if (!string.IsNullOrEmpty(id))
                {
                    info = new ModInfo();
                    info.Path = path;
                    info.FileId = id;
                    info.IsLocal = isLocal;
                    // The coroutine runs up to its first yield here, and only reads _imageCache
                    // after the request completes, by which time OnDisplay's RefreshItem has
                    // filled the cache.
                    StartCoroutine(LoadTexture(path + "/Preview.png", ModInfos.Count, info));
                    ModInfos.Add(info);
                    findId = true;
                }
            }
            catch (Exception)
            {
            }
        }

        if (!findId)
        {
            info = new ModInfo();
            info.Detail = new ModDetail();
            info.Detail.Name = backupName;
            info.Detail.IsOwner = true;
            info.IsLocal = true;
            info.Path = path;
            StartCoroutine(LoadTexture(path + "/Preview.png", ModInfos.Count, info));
            ModInfos.Add(info);
        }

        if (info != null)
        {
            // startMap stays -1 unless Map/StartMap.txt parses as an integer.
            info.modMapInfo = new ModMapInfo();
            if (File.Exists(path + "/Map/StartMap.txt") && int.TryParse(File.ReadAllText(path + "/Map/StartMap.txt"),out int mapID))
            {
                info.modMapInfo.startMap = mapID;
            }
            
            if (Directory.Exists(path + "/Map"))
            {
                var mapNames = Directory.GetFiles(path + "/Map","*.json");
               
              foreach (var mapName in mapNames)
              {
                  var name=Path.GetFileNameWithoutExtension(mapName);
                  // Only files named "Map" plus an integer count, e.g. "Map12.json" adds 12, while
                  // "MapA.json" and "Map.json" fail the parse and are skipped.
                  if (name.StartsWith("Map") && int.TryParse(name.Substring(3), out int id))
                  {
                      info.modMapInfo.maps.Add(id);
                  }
              }
                  
            }
           
        }
    }

    public IEnumerator LoadTexture(string path, int index, ModInfo info)
    {
        Debug.Log("[ModUI]Start Load " + path);
        if (File.Exists(path))
        {
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + path))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isHttpError || uwr.isNetworkError)
                {
                    Debug.Log(uwr.error);
                }
                else if (uwr.isDone)
                {
                    Texture2D myTexture = DownloadHandlerTexture.GetContent(uwr);
                    info.IconSprite = Sprite.Create(myTexture,
                        new Rect(0, 0, myTexture.width, myTexture.height), Vector2.zero);
                    _imageCache[index].sprite = info.IconSprite;
                }
            }
        }
    }

    void OnCancelBtnClick()
    {
        _showUploadUI = false;
        CommitValue();
    }

    /// <summary>
    /// When the panel still shows the default icon, no preview was loaded, so the form shows the
    /// no-preview tip and hides its image.
    /// </summary>
    void OnShowUploadUIClick()
    {
        _showUploadUI = true;
        _showUploadMask = false;
        _nameInputField.text = _currentMod.Detail.Name;
        _descriptionInputField.text = _currentMod.Detail.Description;
        if (_descriptionIcon.sprite == _defaultDescriptionIcon)
        {
            _showNoPreviewTip = true;
            _uploadUIImage.enabled = false;
        }
        else
        {
            _uploadUIImage.sprite = _descriptionIcon.sprite;
            _uploadUIImage.enabled = true;
        }

        CommitValue();
    }
    
    /// <summary>
    /// Starting requires at least one map, a start map id above zero, and a matching Map{id}.json
    /// in the mod's Map folder; each failed check shows its own localized dialog.
    /// </summary>
    void OnStartExtraMapClick()
    {
        if (_currentMod != null)
        {
            if (_currentMod.modMapInfo.maps.Count > 0 )
            {
                if (_currentMod.modMapInfo.startMap > 0)
                {
                    FileInfo  fileInfo =new FileInfo( _currentMod.Path+string.Format("/Map/Map{0}.json", _currentMod.modMapInfo.startMap));
                    if (fileInfo.Exists)
                    {
                        MonoSingleton<UIManager>.Instance.Open("LoadingUI", 2, "", null);
                        // The start id and file are copied into locals before this screen closes,
                        // because OnClose sets _currentMod to null.
                        int i = _currentMod.modMapInfo.startMap;
                        MonoSingleton<App.Common.Data>.Instance.PreLoadAllUGCItem(()=>
                        {
                            MonoSingleton<App.Common.Data>.Instance.ModMapPath = fileInfo.FullName;
                            // The game start runs as a coroutine on the data singleton, not on
                            // this screen, since this screen is closed right after and OnClose
                            // stops its own coroutines.
                            MonoSingleton<App.Common.Data>.Instance.StartCoroutine(StartGame(i));
                        });
                        MonoSingleton<UIManager>.Instance.Close(this, "");
                    }
                    else
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                            new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("ModUIScript_MoStartMap1"), null, -1));
                    }
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("ModUIScript_MoStartMap2"), null, -1));
                }
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("ModUIScript_NoMapForMod"), null, -1));
            }
        }
    }
    
    IEnumerator  StartGame(int i)
    {
        // Waits one frame before closing the loading screen and loading the level.
        yield return 0;
        Debug.Log("OPen");
        MonoSingleton<UIManager>.Instance.Close("LoadingUI", "");
        MonoSingleton<App.Common.Data>.Instance.LoadLevel(i, -1);
        MonoSingleton<App.Common.Data>.Instance.InitGameAll();
    }

    void OpenBtnClick()
    {
        MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().OpenUGCItemPage(_currentMod);
    }

    /// <summary>
    /// Unchecking adds the mod's folder name to the ignore list and checking removes one entry for
    /// it; RefreshItem then regreys the rows, and the list is only written to storage in OnClose.
    /// </summary>
    void OnEnableBtnClick()
    {
        _enableCheckmark = !_enableCheckmark;
        if (!_enableCheckmark)
        {
            _ignoreModList.Add(Path.GetFileName(_currentMod.Path));
        }
        else
        {
            _ignoreModList.Remove(Path.GetFileName(_currentMod.Path));
        }

        RefreshItem();
        CommitValue();
    }

    /// <summary>
    /// Opens the platform's workshop page and closes this screen.
    /// </summary>
    void OnOpenBtnMain()
    {
        MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().OpenUrl("https://steamcommunity.com/app/1831250/workshop/");
        MonoSingleton<UIManager>.Instance.Close(this, "");
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Stops pending LoadTexture coroutines before ModInfos is cleared, so none assigns a
        // sprite after the screen is gone.
        StopAllCoroutines();
        foreach (var mod in ModInfos)
        {
            // Only sprites created by LoadTexture are destroyed; mods without a preview have no
            // IconSprite.
            if (mod.IconSprite)
            {
                Destroy(mod.IconSprite);
            }
        }

        ModInfos.Clear();
        ResourceManager.SaveIgnoreList(_ignoreModList);
        _currentMod = null;
    }

    void OnCloseClick()
    {
        MonoSingleton<UIManager>.Instance.Close(this, "");
    }

    void OnWarnClick()
    {
        MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().OpenUGCAgreementPage();
    }
}

/// <summary>
/// Per-mod state shared between the loaders, the details message and the UI; FileId links it to the
/// platform item, and Path and IconSprite hold runtime-only data.
/// </summary>
public class ModInfo
{
    public string FileId;
    public ModDetail Detail;
    public const string Icon = "Preview.png";

    public const string IdFile = "id.txt";
    [NonSerialized] public Sprite IconSprite; 
    [NonSerialized] public string Path;
    public bool IsLocal = false;

    public ModMapInfo modMapInfo;
}

public class ModDetail
{
    public string FileId;
    public string Name;
    public string Description;
    public bool IsOwner = true;
}

public class ModMapInfo
{
    public List<int> maps = new List<int>();
    /// <summary>
    /// -1 means no start map was read; OnStartExtraMapClick needs a value above zero.
    /// </summary>
    public int startMap=-1;
}

public class ModDetailsArg : EventArgs
{
    public List<ModDetail> List;
}

public class ModUploadResArg : EventArgs
{
    public bool Success;
}
