// Stand-in for XLua: the attributes that mark classes for Lua, and LuaEnv, which hands Lua source to MoonSharp,
// a Lua interpreter written in C#, and gives back what the chunk returns.
using System;
using System.Linq;
using MoonSharp.Interpreter;

namespace XLua
{
    public enum GenFlag
    {
        No = 0,
        GCOptimize = 1
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
            Flag = flag;
        }

        public GenFlag Flag { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class CSharpCallLuaAttribute : Attribute
    {
    }

    public class LuaEnv : IDisposable
    {
        private readonly Script _script = new Script(CoreModules.Preset_SoftSandbox);

        /// <summary>Runs the chunk and returns its results as C# values (numbers as double).</summary>
        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            DynValue result = _script.DoString(chunk, null, chunkName);
            DynValue[] values = result.Type == DataType.Tuple ? result.Tuple : new[] { result };
            return values.Where(v => v.Type != DataType.Void).Select(v => v.ToObject()).ToArray();
        }

        public void Dispose()
        {
        }
    }
}
