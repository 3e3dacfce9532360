// Stand-in for xLua (XLua): how Lua reaches C# (the CS table, userdata, Lua functions as delegates), on MoonSharp. Not xLua's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.RegistrationPolicies;

namespace XLua
{
    internal static class LuaInterop
    {
        private static bool ready;
        private static readonly HashSet<Type> converted = new HashSet<Type>();
        private static readonly ConditionalWeakTable<Closure, Dictionary<Type, Delegate>> delegates = new ConditionalWeakTable<Closure, Dictionary<Type, Delegate>>();
        private static readonly MethodInfo callLua = typeof(LuaInterop).GetMethod(nameof(CallLua), BindingFlags.NonPublic | BindingFlags.Static);

        internal static void Setup()
        {
            lock (converted)
            {
                if (ready)
                {
                    return;
                }
                ready = true;
            }
            UserData.RegistrationPolicy = new Policy();
            var conv = Script.GlobalOptions.CustomConverters;
            conv.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(v.Table));
            conv.SetClrToScriptCustomConversion(typeof(LuaTable), (s, o) => DynValue.NewTable(((LuaTable)o).table));
            conv.SetScriptToClrCustomConversion(DataType.UserData, typeof(Type), v => v.UserData.Object == null ? v.UserData.Descriptor.Type : v.UserData.Object as Type);
        }

        // Every type Lua meets is scanned for delegate-typed parameters, fields and properties, so a Lua
        // function converts to each of those delegate types (also when choosing overloads).
        private class Policy : IRegistrationPolicy
        {
            private readonly IRegistrationPolicy auto = new AutomaticRegistrationPolicy();

            public bool AllowTypeAutoRegistration(Type type) => auto.AllowTypeAutoRegistration(type);

            public IUserDataDescriptor HandleRegistration(IUserDataDescriptor newDescriptor, IUserDataDescriptor oldDescriptor)
            {
                IUserDataDescriptor d = auto.HandleRegistration(newDescriptor, oldDescriptor);
                if (d == null || d is Callable)
                {
                    return d;
                }
                const BindingFlags all = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
                var types = d.Type.GetMethods(all).SelectMany(m => m.GetParameters()).Select(p => p.ParameterType)
                    .Concat(d.Type.GetConstructors().SelectMany(c => c.GetParameters()).Select(p => p.ParameterType))
                    .Concat(d.Type.GetProperties(all).Select(p => p.PropertyType))
                    .Concat(d.Type.GetFields(all).Select(f => f.FieldType));
                foreach (Type t in types)
                {
                    AddDelegateConversion(t);
                }
                return new Callable(d);
            }
        }

        private static void AddDelegateConversion(Type t)
        {
            if (!typeof(Delegate).IsAssignableFrom(t) || t == typeof(Delegate) || t == typeof(MulticastDelegate) || t.ContainsGenericParameters)
            {
                return;
            }
            lock (converted)
            {
                if (converted.Add(t))
                {
                    Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, t, v => ToDelegate(v.Function, t));
                }
            }
        }

        // Wraps a type's descriptor so that calling the type itself, CS.Ns.Type(args), runs a constructor.
        private class Callable : IUserDataDescriptor
        {
            private readonly IUserDataDescriptor inner;

            public Callable(IUserDataDescriptor inner)
            {
                this.inner = inner;
            }

            public string Name => inner.Name;
            public Type Type => inner.Type;
            // As xLua's class indexer does, a static member the type lacks is looked up on its base types.
            public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
            {
                DynValue v = inner.Index(script, obj, index, isDirectIndexing);
                for (Type b = inner.Type.BaseType; v == null && obj == null && b != null && b != typeof(object); b = b.BaseType)
                {
                    v = UserData.RegisterType(b)?.Index(script, null, index, isDirectIndexing);
                }
                return v;
            }
            public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing) => inner.SetIndex(script, obj, index, value, isDirectIndexing);
            public string AsString(object obj) => inner.AsString(obj);
            public bool IsTypeCompatible(Type type, object obj) => inner.IsTypeCompatible(type, obj);

            public DynValue MetaIndex(Script script, object obj, string metaname)
            {
                if (obj != null || metaname != "__call")
                {
                    return inner.MetaIndex(script, obj, metaname);
                }
                return DynValue.NewCallback((ctx, args) =>
                {
                    DynValue ctor = inner.Index(script, null, DynValue.NewString("__new"), true);
                    if (ctor == null || ctor.Type != DataType.ClrFunction)
                    {
                        throw new ScriptRuntimeException("no constructor for " + inner.Type.FullName);
                    }
                    return ctor.Callback.Invoke(ctx, args.GetArray(1));
                });
            }
        }

        // The CS table and its namespaces: CS.A.B resolves the type A.B when one is loaded, else a
        // namespace table; both are cached in the table.
        internal static DynValue Namespace(Script script, string prefix)
        {
            var ns = new Table(script);
            ns.MetaTable = new Table(script);
            ns.MetaTable["__index"] = DynValue.NewCallback((ctx, args) =>
            {
                string name = prefix == null ? args[1].CastToString() : prefix + "." + args[1].CastToString();
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
                DynValue v = type != null ? UserData.CreateStatic(type) : Namespace(script, name);
                ns.Set(args[1], v);
                return v;
            });
            return DynValue.NewTable(ns);
        }

        internal static Type TypeOf(DynValue v)
        {
            return v.Type == DataType.UserData && v.UserData.Object == null ? v.UserData.Descriptor.Type : null;
        }

        internal static object ToClr(DynValue v, Type t)
        {
            if (v == null || v.IsNil())
            {
                return t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;
            }
            if (v.Type == DataType.Function && typeof(Delegate).IsAssignableFrom(t))
            {
                return ToDelegate(v.Function, t);
            }
            if (v.Type == DataType.Table && (t == typeof(LuaTable) || t == typeof(object)))
            {
                return new LuaTable(v.Table);
            }
            return t == typeof(object) ? v.ToObject() : v.ToObject(t);
        }

        // One delegate per Lua function and delegate type, so removing a listener added from Lua finds it.
        internal static Delegate ToDelegate(Closure f, Type type)
        {
            Dictionary<Type, Delegate> map = delegates.GetOrCreateValue(f);
            lock (map)
            {
                if (!map.TryGetValue(type, out Delegate d))
                {
                    MethodInfo invoke = type.GetMethod("Invoke");
                    ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                    Expression call = Expression.Call(callLua, Expression.Constant(f), Expression.Constant(invoke.ReturnType),
                        Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
                    Expression body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
                    d = Expression.Lambda(type, body, ps).Compile();
                    map[type] = d;
                }
                return d;
            }
        }

        private static object CallLua(Closure f, Type ret, object[] args)
        {
            DynValue r = Guard(() => f.Call(args));
            return ret == typeof(void) ? null : ToClr(r.Type == DataType.Tuple ? r.Tuple.FirstOrDefault() : r, ret);
        }

        // A Lua error surfaces as a MoonSharp exception whose message names the chunk and the line.
        internal static T Guard<T>(Func<T> run)
        {
            try
            {
                return run();
            }
            catch (InterpreterException e) when (e.DecoratedMessage != null && e.DecoratedMessage != e.Message)
            {
                // xLua reports script errors as LuaException, but here a Lua error is rethrown as
                // ScriptRuntimeException carrying the decorated message. An exception with no
                // decorated message, or one that matches its plain message, passes through
                // unchanged.
                throw new ScriptRuntimeException(e.DecoratedMessage);
            }
        }
    }
}
