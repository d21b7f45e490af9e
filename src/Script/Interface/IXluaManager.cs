/*
 * Declares a Lua-scripting bridge: per-id keyed string tables, a bounded log, and running scripts.
 */
using System.Collections.Generic;

public interface IXluaManager
{
    bool HasModScript { get; }
    // 保存数据
    void SaveData(string id, string key, Dictionary<string, string> table);
    // 加载数据
    Dictionary<string, string> LoadData(string id, string key);
    // 删除数据
    void DeleteKey(string id, string key);
    void Log(string log);
    // 设置log条数限制
    void SetLogLimit(int limit);
    // 读取Log
    string GetLog();
    // 执行脚本函数
    object[] RunScript(string path, string args);
}
