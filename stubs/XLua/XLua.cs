// Stand-in for XLua: the attributes that mark classes for Lua, and LuaEnv, which hands Lua source to MoonSharp,
// a Lua interpreter written in C#, and gives back what the chunk returns; its Global table takes the values and
// C# objects the scripts may use (an object is reached through the members of the type it is set as), and a
// script's error comes back as a LuaException.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;

namespace XLua
{
    public enum GenFlag
    {
        No = 0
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

    public class LuaException : Exception
    {
        public LuaException(string message)
            : base(message)
        {
        }
    }

    /// <summary>A Lua table held by the interpreter.</summary>
    public class LuaTable
    {
        private readonly Table _table;

        internal LuaTable(Table table)
        {
            _table = table;
        }

        /// <summary>Sets a field; a C# object that is not a plain value is given to Lua as its type TValue.</summary>
        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            object lua = value;
            if (value != null && !(value is string) && !(value is Delegate) && !typeof(TValue).IsPrimitive)
            {
                UserData.RegisterType(typeof(TValue));
                lua = UserData.Create(value, UserData.GetDescriptorForType(typeof(TValue), true));
            }
            _table.Set(DynValue.FromObject(_table.OwnerScript, key), DynValue.FromObject(_table.OwnerScript, lua));
        }
    }

    public class LuaEnv : IDisposable
    {
        private readonly Script _script = new Script(CoreModules.Preset_SoftSandbox);

        static LuaEnv()
        {
            // MoonSharp takes the Unity stand-in for Unity and prints that it can't set up its loader of Unity
            // assets (chunks here are given as source, the loader is not used): keep that out of the output.
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try
            {
                RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle);
            }
            finally
            {
                Console.SetOut(output);
            }
        }

        public LuaEnv()
        {
            Global = new LuaTable(_script.Globals);
        }

        public LuaTable Global { get; }

        /// <summary>Runs the chunk and returns its results as C# values (numbers as double).</summary>
        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            DynValue result;
            try
            {
                result = _script.DoString(chunk, null, chunkName);
            }
            catch (InterpreterException e)
            {
                throw new LuaException(e.DecoratedMessage ?? e.Message);
            }
            DynValue[] values = result.Type == DataType.Tuple ? result.Tuple : new[] { result };
            return values.Where(v => v.Type != DataType.Void).Select(v => v.ToObject()).ToArray();
        }

        public void Dispose()
        {
        }
    }
}
