using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Play
{
	/// <summary>Puts every static field of the game and the stand-ins back to its first value, for a new run in one process.</summary>
	static class Statics
	{
		public static void Reset(params Assembly[] assemblies)
		{
			foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
			{
				if (type.IsGenericTypeDefinition || type.Name.Contains('<')) continue;
				var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
				if (fields.Length == 0) continue;
				foreach (var f in fields)
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (type.TypeInitializer != null) Initializer(type)();
			}
		}

		// A type's static initializer can be run again only through a call to it in IL.
		static Action Initializer(Type type)
		{
			var method = new DynamicMethod("init", null, Type.EmptyTypes, type.Module, true);
			var il = method.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			return (Action)method.CreateDelegate(typeof(Action));
		}
	}
}
