// Stand-in for UniRx's Disposable helpers (Empty, Create) and the AddTo extension that ends a
// subscription when its GameObject is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public static class Disposable
	{
		public static readonly IDisposable Empty = new ActionDisposable(null);

		public static IDisposable Create(Action dispose) { return new ActionDisposable(dispose); }
	}

	public static class DisposableExtensions
	{
		/// <summary>Disposes the subscription once the GameObject is destroyed (checked each frame).</summary>
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			FrameTicker.Add(() =>
			{
				if (gameObject != null) return false;
				disposable.Dispose();
				return true;
			});
			return disposable;
		}
	}

	/// <summary>Runs its action once, on the first Dispose.</summary>
	internal sealed class ActionDisposable : IDisposable
	{
		private Action dispose;

		public ActionDisposable(Action dispose) { this.dispose = dispose; }

		public void Dispose()
		{
			Action d = dispose;
			dispose = null;
			if (d != null) d();
		}
	}

	/// <summary>
	/// Holds a subscription that may arrive after Dispose was already asked for (a source that
	/// completes while it is being subscribed); it is then disposed as soon as it is set.
	/// </summary>
	internal sealed class SingleAssignmentDisposable : IDisposable
	{
		private IDisposable current;
		private bool disposed;

		public IDisposable Inner
		{
			set
			{
				if (disposed) value.Dispose();
				else current = value;
			}
		}

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			if (current != null) current.Dispose();
			current = null;
		}
	}

	/// <summary>
	/// Per-frame checks for the time- and object-bound operators (Timeout, AddTo), run on the
	/// engine's frame tick in simulated time. A check returns true when it is done. Cleared when
	/// the engine is reset.
	/// </summary>
	internal static class FrameTicker
	{
		private static readonly List<Func<bool>> checks = new List<Func<bool>>();

		static FrameTicker()
		{
			Engine.Tick += Run;
			Engine.Resetting += checks.Clear;
		}

		public static void Add(Func<bool> check) { checks.Add(check); }

		private static void Run()
		{
			foreach (Func<bool> check in checks.ToArray())
			{
				if (check()) checks.Remove(check);
			}
		}
	}
}
