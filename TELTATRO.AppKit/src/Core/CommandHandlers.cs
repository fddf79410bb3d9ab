using System;
using System.Collections.Generic;
using System.Reflection;

namespace TELTATRO.AppKit
{
	// Finds and runs the handler "bool On<CommandClassName>(CommandContext)" of an object (for a
	// command class without one, the handler of its base class).
	internal static class CommandHandlers
	{
		private static Dictionary<KeyValuePair<Type, Type>, MethodInfo> smCache = new Dictionary<KeyValuePair<Type, Type>, MethodInfo>();

		public static bool TryInvoke(object target, CommandContext cc)
		{
			if (cc.Command == null)
			{
				return false;
			}
			Type commandType = cc.Command.GetType();
			KeyValuePair<Type, Type> key = new KeyValuePair<Type, Type>(target.GetType(), commandType);
			MethodInfo method;
			lock (smCache)
			{
				if (!smCache.TryGetValue(key, out method))
				{
					// A command without a handler of its own is handled as its base command.
					for (Type t = commandType; method == null && t != null && t != typeof(Command) && t != typeof(object); t = t.BaseType)
					{
						method = Find(target.GetType(), "On" + t.Name);
					}
					smCache[key] = method;
				}
			}
			if (method == null)
			{
				return false;
			}
			try
			{
				return (bool)method.Invoke(target, new object[] { cc });
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		private static MethodInfo Find(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new Type[] { typeof(CommandContext) }, null);
				if (method != null && method.ReturnType == typeof(bool))
				{
					return method;
				}
			}
			return null;
		}
	}
}
