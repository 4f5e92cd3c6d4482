using System.Collections.Generic;

namespace Utils
{
	/// <summary>
	/// Reuses freed instances before making new ones. instances holds every instance this pool
	/// has made, free or in use, in the order they were made.
	/// </summary>
	public abstract class ObjectPool<T> where T : class
	{
		protected readonly List<T> instances = new List<T>();
		private readonly Stack<T> freeInstances = new Stack<T>();

		/// <summary>
		/// The most recently freed instance, or a new one when none is free; onGet runs on it
		/// either way.
		/// </summary>
		public T Get()
		{
			T instance;
			if (freeInstances.Count > 0)
			{
				instance = freeInstances.Pop();
			}
			else
			{
				instance = instantiate();
				instances.Add(instance);
			}
			onGet(instance);
			return instance;
		}

		/// <summary>
		/// Freeing an instance that is already free does nothing.
		/// </summary>
		public void Free(T instance)
		{
			if (freeInstances.Contains(instance))
			{
				return;
			}
			freeInstances.Push(instance);
			onFreed(instance);
		}

		protected abstract T instantiate();

		protected virtual void onGet(T instance)
		{
		}

		protected virtual void onFreed(T instance)
		{
		}
	}
}
