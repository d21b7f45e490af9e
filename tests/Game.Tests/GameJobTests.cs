/*
 * Drives whole-game behaviour end to end: each test boots a fresh game, acts through TestGame.Do
 * commands ("click", "wait", "set", "type" on scene paths) and direct button invocations, then
 * checks the scene text from Host.Scene.Describe or the game's data. Restart stands in for
 * quitting and relaunching, so settings, saves and achievements can be checked as what survives a
 * relaunch. NewGame, Choose and Func wrap the steps the tests repeat, and Place builds scene
 * components the way a prefab would have them. The mod test writes files under a relative
 * ModsUpload folder and always deletes it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using EventLogicSystem;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs of the game as a whole: save and load, settings, mods, achievements, the log, the tutorial, effects.
    /// </summary>
    public class GameJobTests
    {
        /// <summary>
        /// Clicks the button of an open window that shows this text (a dialog's buttons share one name).
        /// </summary>
        private static void Choose(string window, string text)
        {
            // GetUI returns the newest window of that name, so with stacked dialogs the top one is
            // clicked; the button is found through any Text beneath it, and First throws when no
            // button shows the text.
            TestGame.UI.GetUI(window).GetComponentsInChildren<Button>()
                .First(b => b.GetComponentsInChildren<Text>().Any(t => t.text == text)).onClick.Invoke();
            // The short wait lets the click's follow-up windows open before the next step.
            TestGame.Do("wait 0.1");
        }

        /// <summary>
        /// The program starts again on the same machine: same save folder, PlayerPrefs read again, a fresh screen.
        /// </summary>
        private static void Restart()
        {
            // Resolution and volume are forced back to defaults before the scene reloads, so
            // whatever the tests then read must come from the game's stored settings rather than
            // leftover engine state.
            PlayerPrefs.Reload();
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            AudioListener.volume = 1;
            Host.Scene.Load();
        }

        private static void NewGame(int map = 0)
        {
            // Loads the given level, initialises the game state, then waits 0.3 seconds for the
            // main windows to come up.
            TestGame.Data.LoadLevel(map);
            TestGame.Data.InitGameAll();
            TestGame.Do("wait 0.3");
        }

        private static bool Func(string func, params object[] args)
        {
            // Runs a named event function with the given parameters as a single condition check
            // and returns its result, so tests can trigger event-script effects without an event.
            var item = new EventFuncItem { Func = func };
            item.Params.AddRange(args);
            return item.Check(null);
        }

        #region 存档

        [Fact]
        public void ASavedGameQuitToTheTitleLoadsBackAsItWas()
        {
            // Start, pick save slot 0 and confirm, then put 1234 in goods 1006, a count the main
            // window shows as Gear.
            TestGame.Boot();
            TestGame.Do("click Start_UI/StartPannel/Start");
            TestGame.Do("click ScreenUI/Screen_0");
            Choose("DialogWindowUI", "OK");
            TestGame.Do("wait 0.3");
            GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout = 1234;

            TestGame.Do("click Main_UI/Settings");
            Choose("DialogVerWindowUI", "Save and quit");
            Choose("DialogWindowUI", "OK");
            Assert.True(TestGame.UI.FindUI("Start_UI"));
            // The title screen is back and shows the version text.
            Assert.Contains("Start_UI/VersionUI(Clone) \" v.1.0.0\"", Host.Scene.Describe());
            // a save of the old format (no team or version in its name) lies beside it
            string save = Directory.GetFiles(Application.persistentDataPath, "0_*.json").Single();
            File.Copy(save, Path.Combine(Application.persistentDataPath, "0_1A0.json"));
            // The load list now holds two entries: one marked "Different version" that only warns
            // and is cancelled, and the real save, which asks for confirmation and is loaded.
            TestGame.Do("click Start_UI/StartPannel/Load");
            Assert.Contains("/SaveData/Time \"Day 1, 0:00\"", Host.Scene.Describe());
            var items = TestGame.UI.GetUI("SavedataPanelUI").GetComponentsInChildren<Transform>().Where(t => t.name == "SaveDataItem(Clone)").ToList();
            items.Single(t => t.Find("Version").GetComponent<Text>().text == "Different version").Find("LoadBtn").GetComponent<Button>().onClick.Invoke();
            Assert.Contains("This save is from another version", Host.Scene.Describe());
            Choose("DialogWindowUI", "Cancel");
            items.Single(t => t.Find("Version").GetComponent<Text>().text != "Different version").Find("LoadBtn").GetComponent<Button>().onClick.Invoke();
            Assert.Contains("Load this save?", Host.Scene.Describe());
            Choose("DialogWindowUI", "OK");

            // The 1234 set before saving is back, so the goods count went through save and load.
            Assert.Contains("Main_UI/Gear \"1234\"", Host.Scene.Describe());
        }

        [Fact]
        public void LoadingWithoutASaveShowsTheGamesMessage()
        {
            TestGame.Boot();
            TestGame.Do("click Start_UI/StartPannel/Load");
            // With no save present the fast-load button must show the game's own failure message
            // and leave the game unstarted.
            TestGame.Do("click SavedataPanelUI/FastLoadBtn");

            Assert.Contains("DialogWindowUI/Message \"The save could not be loaded.\"", Host.Scene.Describe());
            Assert.False(TestGame.Data.IsStart());
        }

        #endregion

        #region 设置

        [Fact]
        public void ResolutionFullScreenAndVolumesAreKeptAcrossARestart()
        {
            TestGame.Boot();
            TestGame.Do("click Start_UI/StartPannel/Set");
            // Choose 1280×720 and switch full screen off; Restart later resets the screen to
            // 1920×1080 full screen, so 1280×720 Windowed afterwards can only come from the saved
            // setting.
            TestGame.Do("click SetResolutionWindow/Set_1280_720");
            TestGame.Do("click SetResolutionWindow/FullScreen");
            NewGame();
            TestGame.Do("click Main_UI/Settings");
            Choose("DialogVerWindowUI", "Volume");
            // The effects slider drives AudioListener.volume and the music slider the music
            // source; 0.5 and 0.25 are checked after the restart.
            TestGame.Do("set SoundPanel/Slider 0.5");
            TestGame.Do("set SoundPanel/MusicSlider 0.25");

            Restart();

            Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            Assert.Equal(0.5f, AudioListener.volume);
            TestGame.Do("click Start_UI/StartPannel/Set");
            // The full-screen toggle is shown unticked, matching the windowed mode.
            Assert.Contains("SetResolutionWindow/FullScreen [ ]", Host.Scene.Describe());
            NewGame();
            TestGame.Do("wait 1");
            // The music volume is only applied once a game has started and its music object
            // exists, hence the one-second wait.
            Assert.Equal(0.25f, Object.FindObjectOfType<SoundMain>().transform.Find("MainMusic").GetComponent<AudioSource>().volume);
            // Opened directly on layer 2; the panel shows the restored music value 0.25 as "25%".
            TestGame.UI.Open("SoundPanel", 2);
            TestGame.Do("wait 0.1");
            Assert.Contains("SoundPanel/MusicAmount \"25%\"", Host.Scene.Describe());
        }

        #endregion

        #region Mod

        [Fact]
        public void AModIsListedUploadedAndStartsAGameOnItsMapWhoseTemplateRunsItsScript()
        {
            // the mod's map is the coast, whose event area at Ironport runs the mod's template; the template runs its script
            Directory.CreateDirectory("ModsUpload/Coast/Map");
            Directory.CreateDirectory("ModsUpload/Coast/Script");
            Directory.CreateDirectory("ModsUpload/Coast/Events");
            // Map 900 is Map0 with its enter event 6003 swapped for the mod's template 900001, so
            // reaching that area runs the mod template instead of the base event.
            File.WriteAllText("ModsUpload/Coast/Map/Map900.json", File.ReadAllText("Resources/Text/MapJson/Map0.json").Replace("\"EnterEvent\": 6003", "\"EnterEvent\": 900001"));
            // Makes map 900 the mod's starting map, which is why CurrentMap is 900 below.
            File.WriteAllText("ModsUpload/Coast/Map/StartMap.txt", "900");
            // Logs "hello " joined with its argument; the template passes "from Ironport", so the
            // log should read "hello from Ironport".
            File.WriteAllText("ModsUpload/Coast/Script/Hello.lua", "XluaManager:Log('hello ' .. args)");
            File.WriteAllText("ModsUpload/Coast/Events/EventTemplates.json",
                "[{ \"TemplateId\": 900001, \"Name\": \"Hello\", \"Actions\": [{ \"Func\": \"LuaEvent\", \"Params\": [\"Coast/Script/Hello.lua\", \"from Ironport\"] }] }]");
            try
            {
                TestGame.Boot();
                TestGame.Do("click Start_UI/StartPannel/Start");
                TestGame.Do("click ScreenUI/ExtraMapBtn");
                // The mod shows in the list as a local entry before upload.
                Assert.Contains("ModUI/Gruop/Item0 \"Coast    <color=#666666>(local)</color>\"", Host.Scene.Describe());
                TestGame.Do("click ModUI/Gruop/Item0");
                TestGame.Do("type ModUI/NameInputField Coast");
                TestGame.Do("type ModUI/DescriptionInputField The coast again");
                TestGame.Do("click ModUI/UploadBtn");
                TestGame.Do("wait 0.1");
                // A successful upload leaves id.txt in the mod folder; the uploaded copy then
                // appears as a second list item, Item0(Clone).
                Assert.True(File.Exists("ModsUpload/Coast/id.txt"));

                TestGame.Do("click ModUI/Gruop/Item0(Clone)");
                Assert.Contains("ModUI/Description \"Coast\\n\\nThe coast again\"", Host.Scene.Describe());
                TestGame.Do("click ModUI/StartExtraMapBtn");
                TestGame.Do("wait 0.3");
                Assert.Equal(900, TestGame.Data.CurrentMap);
                // The mod's map is read from under the persistent data path, not from the
                // ModsUpload folder.
                Assert.StartsWith(Application.persistentDataPath, TestGame.Data.ModMapPath);
                ArriveInIronport();
                Assert.Contains("hello from Ironport", ModLog());

                // turned off in the mod window, the mod's template is not read and its script does not run
                TestGame.Data.BackToMainmenu();
                TestGame.Do("click Start_UI/StartPannel/Start");
                TestGame.Do("click ScreenUI/ExtraMapBtn");
                TestGame.Do("click ModUI/Gruop/Item0");
                // EnableBtn is pressed once with the local entry selected and once with the
                // uploaded one, so both copies of the mod are off.
                TestGame.Do("click ModUI/EnableBtn");
                TestGame.Do("click ModUI/Gruop/Item0(Clone)");
                TestGame.Do("click ModUI/EnableBtn");
                TestGame.Do("click ModUI/StartExtraMapBtn");
                TestGame.Do("wait 0.3");
                Assert.Equal(900, TestGame.Data.CurrentMap);
                ArriveInIronport();
                // Reads the script log directly; with the mod off, no "hello" line may appear at
                // all.
                Assert.DoesNotContain("hello", GameMgr.Get<IXluaManager>().GetLog());
            }
            finally
            {
                // Removes every written mod file even when an assertion fails, so later runs start
                // without the mod.
                Directory.Delete("ModsUpload", true);
            }
        }

        /// <summary>The driver chosen, the caravan arrives in Ironport, where the coast's event area lies.</summary>
        private static void ArriveInIronport()
        {
            // Confirms the crew choice that a new game opens with, then moves the caravan to city
            // 1's position; UpdateMainRunner applies the move so the area's enter event fires.
            TestGame.Do("click ChoosePeopleWindow/Confirm");
            IMapSystem map = GameMgr.Get<IMapSystem>();
            map.MainRunner.Position = map.GetCityPos(1);
            map.UpdateMainRunner();
            TestGame.Do("wait 0.1");
        }

        /// <summary>The mod log as the main window's Log button shows it.</summary>
        private static string ModLog()
        {
            TestGame.Do("click Main_UI/Log");
            // The log window lists several logs; the mod log is picked by its button text and its
            // text read from the big dialog.
            Choose("DialogBigWindowUI", "Mod log");
            return Host.Scene.Find("DialogBigWindowUI/Message").GetComponent<Text>().text;
        }

        #endregion

        #region 成就

        [Fact]
        public void AnAchievementAnEventUnlocksShowsAtOnceAndOpensTheCarChoiceInLaterRuns()
        {
            TestGame.Boot();
            NewGame();

            // The event function both unlocks the achievement and returns true; the achievement
            // window must show it at once.
            Assert.True(Func("UnlockArchive", "RoundDistance15000"));
            Assert.Contains("ArchivementMainUI/List/ArchiveItm(Clone)/Title \"Road Veteran\"", Host.Scene.Describe());

            Restart();
            // After a relaunch on map 11 the achievement is still held and the crew-choice window
            // shows its car choice.
            NewGame(11);
            Assert.True(Func("HasArchive", "RoundDistance15000"));
            Assert.True(TestGame.UI.GetUI("ChoosePeopleWindow").transform.Find("ChooseCar").gameObject.activeSelf);
        }

        #endregion

        #region 日志

        [Fact]
        public void TheLogShowsWhatHappenedByDay()
        {
            TestGame.Boot();
            NewGame();
            TestGame.Do("click Main_UI/Settings");
            Choose("DialogVerWindowUI", "Report a bug");
            Choose("DialogWindowUI", "OK");
            // Advances the clock by 1470 minutes (24 × 60 + 30) from Day 1 00:00 to Day 2 00:30
            // without driving or battles, so the save prompt that follows is stamped with that
            // time.
            GameMgr.Get<IGameTimer>().StepMinute(24 * 60 + 30, GameTimerFuncTag.NoDriveNoBattle);
            TestGame.Do("click Main_UI/Settings");
            Choose("DialogVerWindowUI", "Save");
            // Cancelling the save still leaves its notice in the log.
            Choose("DialogWindowUI", "Cancel");

            TestGame.Do("click Main_UI/Log");

            string log = Host.Scene.Find("DialogBigWindowUI/Message").GetComponent<Text>().text;
            // Each log entry is a time stamp, a category and the message, separated by newlines.
            Assert.Contains("Day 1 00:00\nNotice\nThanks for your report.", log);
            Assert.Contains("Day 2 00:30\nNotice\nSave the game?", log);
        }

        #endregion

        #region 教程

        [Fact]
        public void HintsCanBeTurnedOffOneByOneOrAll()
        {
            TestGame.Boot();
            NewGame();
            // BtnNotThis dismisses only the hint shown; saving to and loading from a file checks
            // that the choice is kept across a load.
            TestGame.Do("click ToturialPivot/ToturialHint/BtnNotThis");
            TestGame.Data.SaveToFile("hints.json");
            TestGame.Data.LoadFromFile("hints.json");
            TestGame.Do("wait 0.3");
            Assert.DoesNotContain("ToturialHint/Title", Host.Scene.Describe());

            TestGame.Do("click Main_UI/TeamData");
            TestGame.Do("wait 0.3");
            Assert.Contains("ToturialPivot/ToturialHint/Title \"Crew\"", Host.Scene.Describe());
            // BtnNotAll turns every hint off, so reopening the crew window shows none.
            TestGame.Do("click ToturialPivot/ToturialHint/BtnNotAll");
            // The crew window is closed by name and tag "TeamWindow", so the next TeamData click
            // opens it afresh.
            TestGame.UI.Close("TeamWindow", "TeamWindow");
            TestGame.Do("click Main_UI/TeamData");
            TestGame.Do("wait 0.3");

            Assert.DoesNotContain("ToturialHint/Title", Host.Scene.Describe());
        }

        #endregion

        #region 效果与辅助

        /// <summary>
        /// A scene object as its prefab holds it: inactive while its fields are set, then awake.
        /// </summary>
        private static T Place<T>(string name, Transform parent, Action<T> setup = null, params Type[] with) where T : Component
        {
            // The extra component types are added when the object is created.
            var go = new GameObject(name, with);
            // Created inactive so that the added component's Awake and OnEnable are held back
            // until its fields are set, as they would be when loading a prefab.
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            T component = go.AddComponent<T>();
            setup?.Invoke(component);
            // Activation runs Awake and OnEnable with the fields from setup already in place.
            go.SetActive(true);
            return component;
        }

        [Fact]
        public void SceneEffectsFollowTheCamerasAndTheirSprites()
        {
            TestGame.Boot();
            Camera main = Camera.main;
            var config = ScriptableObject.CreateInstance<EdgeLightMaterialConfig>();
            config.EdgeMaterial = new Material(Shader.Find("EdgeLight"));
            SpriteRenderer body = null;
            // A car with a child sprite; EnableInChildren has the edge-light material applied to
            // the Body child.
            Place<EdgeLightSprite>("Car", null, e =>
            {
                body = new GameObject("Body", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                body.transform.SetParent(e.transform, false);
                e.EdgeLightMaterialConfig = config;
                e.LightType = EdgeLightMaterialConfig.LightTypeEnum.Main;
                e.EnableInChildren = true;
            });
            // The town sprite fades with the map camera's size between Startsize 10 and Endsize
            // 20; a map camera size of 15, halfway, must give an alpha of 0.5.
            SpriteRenderer town = Place<SpriteTransparenter>("Town", null, t => { t.Startsize = 10; t.Endsize = 20; }, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            // A water camera under the main camera; its size must follow the main camera at half:
            // 8 gives 4.
            Camera water = Place<WaterCamera>("Water Camera", main.transform, w => w.GetComponent<Camera>().orthographicSize = 2.5f, typeof(Camera)).GetComponent<Camera>();
            MeshRenderer sea = Place<ShaderHorizontalSet>("Sea", null, null, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            new GameObject("Horizon").transform.SetParent(sea.transform, false);
            // The sea's horizon child sits 2 units above the main camera, so the shader value must
            // be 2 divided by the camera size: 2 / 8 = 0.25.
            sea.transform.GetChild(0).localPosition = new Vector3(0, main.transform.position.y + 2, 0);
            TestGame.Do("wait 0.1");

            // Rotating the body by 30 degrees must enable the rotation keyword in its material.
            body.transform.Rotate(0, 0, 30);
            GameObject.Find("Map Camera").GetComponent<Camera>().orthographicSize = 15;
            main.orthographicSize = 8;
            TestGame.Do("wait 0.1");

            Assert.Equal(0.5f, town.color.a, 3);
            Assert.Equal(main.orthographicSize / 2, water.orthographicSize, 3);
            Assert.Equal(2 / main.orthographicSize, sea.material.GetFloat("_Horizontal"), 3);
            // The body's shared material is the config's material itself, while its instance
            // material carries the rotation keyword.
            Assert.Same(config.EdgeMaterial, body.sharedMaterial);
            Assert.True(body.material.IsKeywordEnabled("ENABLE_ROTATION"));
        }

        [Fact]
        public void UiHelpersScrollMergeDialogsAndPassClicksThroughTheMask()
        {
            TestGame.Boot();
            // The button sound must play at this stored effects volume.
            PlayerPrefs.SetFloat("soundVolume", 0.5f);
            RectTransform text = null;
            Place<ScrollUI>("Title", null, s =>
            {
                text = new GameObject("Text", typeof(RectTransform)).GetComponent<RectTransform>();
                text.SetParent(s.transform, false);
                // The text is 300 wide in a root-sized title; after a second the scroller must
                // have moved it left of its start.
                text.sizeDelta = new Vector2(300, 100);
                s.content = text;
            }, typeof(RectTransform));
            // The folder merges informational dialogs: two Common_Inform dialogs must show as one,
            // their messages joined by a blank line.
            Place<DialogUIFolder>("DialogUIFolder", null);
            Button under = Place<ButtonSoundEffect>("Under", null, null, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            // The mask lies exactly over the button at (5000, 5000); a click on the mask must
            // reach the button under it and send CourseUI.CloseUI.
            Transform mask = Place<ButtonPostPassEvent>("Mask", null, null, typeof(RectTransform), typeof(Image)).transform;
            under.transform.position = mask.position = new Vector3(5000, 5000);
            bool passed = false, closed = false;
            under.onClick.AddListener(() => passed = true);
            Singleton<MessageManager>.Instance.Get<CourseUI>().RegisterHandler(CourseUI.CloseUI, (o, e) => closed = true);
            TestGame.Do("wait 1");

            TestGame.UI.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "The road is blocked.", null, 7));
            TestGame.UI.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "A storm is coming.", null, 7));
            Assert.Contains("DialogWindowUI/Message \"The road is blocked.\\n\\nA storm is coming.\"", Host.Scene.Describe());
            Choose("DialogWindowUI", "OK");
            // The click on the mask must both click the button below and send the close message.
            TestGame.Do("click Mask");

            Assert.True(text.anchoredPosition.x < 0);
            Assert.True(passed && closed);
            // The button's click sound uses the 0.5 effects volume set in PlayerPrefs.
            Assert.Equal(0.5f, AudioControl.Instance.GetComponentsInChildren<AudioSource>().Single(a => a.name == "Effect/ClickOpenHeavy").volume);
        }

        #endregion
    }
}
