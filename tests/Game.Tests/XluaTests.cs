/*
 * Writes a Lua mod script before each test and deletes the ModsUpload folder afterwards through
 * IDisposable, so every test starts from the same script. The script counts its runs in saved mod
 * data, logs the count and its argument, and returns whether the argument is above 2. LuaEvent
 * runs it through an EventFuncItem check. The tests check that result, the log, and that the count
 * is kept through a save and load.
 */
using System;
using System.IO;
using EventLogicSystem;
using Xunit;

namespace Game.Tests
{
    public class XluaTests : IDisposable
    {
        /// <summary>
        /// With no saved data the count starts at '0'. It is stored as a string and converted each
        /// run, e.g. '1' becomes '2', so two runs log "run 2".
        /// </summary>
        private const string Script = @"
local runs = XluaManager:LoadData('TestMod', 'state') or { count = '0' }
runs.count = tostring(tonumber(runs.count) + 1)
XluaManager:SaveData('TestMod', 'state', runs)
XluaManager:Log('run ' .. runs.count .. ' with ' .. args)
return tonumber(args) > 2
";

        public XluaTests()
        {
            Directory.CreateDirectory("ModsUpload/TestMod/Script");
            File.WriteAllText("ModsUpload/TestMod/Script/LuaEvent.lua", Script);
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
        }

        public void Dispose()
        {
            // The recursive delete takes the written script with it, so the next test's
            // constructor writes the file afresh.
            Directory.Delete("ModsUpload", true);
        }

        private static bool LuaEvent(string args)
        {
            return new EventFuncItem { Func = "LuaEvent", Params = { "TestMod/Script/LuaEvent.lua", args } }.Check(null);
        }

        [Fact]
        public void AModScriptDecidesItsLuaEvent()
        {
            Assert.True(LuaEvent("3"));
            Assert.False(LuaEvent("1"));
            Assert.True(GameMgr.Get<IXluaManager>().HasModScript);
            Assert.Contains("run 2 with 1", GameMgr.Get<IXluaManager>().GetLog());
        }

        [Fact]
        public void TheScriptsDataSurvivesASave()
        {
            LuaEvent("1");
            TestGame.Data.SaveToFile("lua.json");
            TestGame.Data.LoadFromFile("lua.json");

            LuaEvent("1");

            // "run 2" means the count saved before the reload was read back; had it been lost,
            // this run would log "run 1".
            Assert.Contains("run 2 with 1", GameMgr.Get<IXluaManager>().GetLog());
        }
    }
}
