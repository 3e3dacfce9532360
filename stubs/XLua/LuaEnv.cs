// Stand-in for xLua (XLua): LuaEnv, LuaTable and the attributes, handing the language to MoonSharp. Not xLua's code.
using System;
using MoonSharp.Interpreter;

namespace XLua
{
    public enum GenFlag
    {
        No = 0
    }

    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
        }
    }

    public class LuaEnv
    {
        private readonly Script script;

        public LuaTable Global { get; }

        public LuaEnv()
        {
            LuaInterop.Setup();
            script = new Script(CoreModules.Preset_Complete);
            script.Globals["CS"] = LuaInterop.Namespace(script, null);
            script.Globals["typeof"] = (Func<DynValue, Type>)LuaInterop.TypeOf;
            Global = new LuaTable(script.Globals);
        }

        // Runs chunk with env as its _ENV (the globals when null); returns the chunk's results.
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            DynValue r = LuaInterop.Guard(() => script.DoString(chunk, env == null ? null : env.table, chunkName));
            DynValue[] rs = r.Type == DataType.Tuple ? r.Tuple : r.IsVoid() ? new DynValue[0] : new[] { r };
            return Array.ConvertAll(rs, v => LuaInterop.ToClr(v, typeof(object)));
        }

        public LuaTable NewTable()
        {
            return new LuaTable(new Table(script));
        }

        // MoonSharp's values live on the .NET heap, so there is no Lua-side collection to step.
        public void Tick()
        {
        }
    }

    public class LuaTable : IDisposable
    {
        internal readonly Table table;

        internal LuaTable(Table table)
        {
            this.table = table;
        }

        // Reads through __index like Lua's t[key].
        public T Get<T>(string key)
        {
            return (T)LuaInterop.ToClr(Index(table, DynValue.NewString(key)), typeof(T));
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            value = (TValue)LuaInterop.ToClr(Index(table, DynValue.FromObject(table.OwnerScript, key)), typeof(TValue));
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            table.Set(DynValue.FromObject(table.OwnerScript, key), DynValue.FromObject(table.OwnerScript, value));
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            table.MetaTable = metaTable == null ? null : metaTable.table;
        }

        // Releases only the C# handle; the Lua table lives on while Lua references it.
        public void Dispose()
        {
        }

        private static DynValue Index(Table t, DynValue key)
        {
            DynValue v = t.Get(key);
            DynValue idx = v.IsNil() && t.MetaTable != null ? t.MetaTable.RawGet("__index") : null;
            if (idx == null || idx.IsNil())
            {
                return v;
            }
            return idx.Type == DataType.Table ? Index(idx.Table, key) : t.OwnerScript.Call(idx, DynValue.NewTable(t), key);
        }
    }
}
