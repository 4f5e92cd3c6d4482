using System;
using System.Collections.Generic;

namespace DIFramework
{
	/// <summary>
	/// Holds one instance per registered type. The type is the one named when registering (for
	/// example an interface), not the instance's runtime type, so lookups must use the same type.
	/// </summary>
	public class DependencyContainer
	{
		private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

		/// <summary>
		/// Registering a type again replaces the instance held for it.
		/// </summary>
		public void RegisterInstance<T>(T instance)
		{
			instances[typeof(T)] = instance;
		}

		/// <summary>
		/// Returns null (the type's default) when nothing is registered for T.
		/// </summary>
		public T GetRegisteredInstance<T>()
		{
			object instance;
			if (instances.TryGetValue(typeof(T), out instance))
			{
				return (T)instance;
			}
			return default(T);
		}

		public bool HasRegisteredInstance<T>()
		{
			return instances.ContainsKey(typeof(T));
		}

		/// <summary>
		/// Does nothing when T is not registered.
		/// </summary>
		public void UnregisterInstance<T>()
		{
			instances.Remove(typeof(T));
		}
	}
}
