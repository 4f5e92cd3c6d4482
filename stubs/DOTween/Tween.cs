// Stand-in for DOTween (DG.Tweening): tweens, sequences, their settings (delay, loops, ease,
// OnComplete) and control (Kill, DOKill, Complete, IsActive). Tweens run on simulated time: the engine's
// frame loop steps them once a frame by Time.deltaTime, and a reset forgets them. Easing is linear
// for every Ease value. A tween whose target has been destroyed stops without completing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuint,
		InOutQuint,
		OutExpo,
		OutBack,
		OutBounce,
		OutElastic
	}

	public enum RotateMode
	{
		Fast,
		FastBeyond360,
		LocalAxisAdd
	}

	public static class DOTween
	{
		/// <summary>Kept as set; easing is linear here whatever the value.</summary>
		public static Ease defaultEaseType;

		public static Sequence Sequence() { return new Sequence(); }
	}

	public abstract class Tween
	{
		private const float Epsilon = 1e-5f;

		internal bool active = true;
		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal TweenCallback onComplete;
		private bool started;
		private float elapsed;
		private int renderedLoop;

		internal Tween(float duration)
		{
			this.duration = duration;
			TweenRunner.Add(this);
		}

		/// <summary>Takes the start values; runs once, when the tween first moves (after its delay).</summary>
		internal abstract void Startup();

		/// <summary>Sets the target's values for a position within one loop, 0 to duration.</summary>
		internal abstract void Apply(float position);

		internal abstract bool TargetGone { get; }

		/// <summary>All loops, without the delay; infinite for infinite loops.</summary>
		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

		public bool IsActive() { return active; }

		public void Kill(bool complete = false)
		{
			if (complete) Complete();
			if (!active) return;
			active = false;
			TweenRunner.Remove(this);
		}

		/// <summary>Jumps to the end and calls OnComplete; does nothing for infinite loops.</summary>
		public void Complete()
		{
			if (!active || loops < 0) return;
			Goto(FullDuration);
			Finish();
		}

		/// <summary>Sets the target's values for a time after the delay, loops included.</summary>
		internal void Goto(float position)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			if (duration <= 0f || position >= FullDuration - Epsilon)
			{
				Apply(duration);
				return;
			}
			int loop = (int)(position / duration);
			if (loop > renderedLoop)
			{
				// Each loop restarts from the start values; the one passed ends first.
				Apply(duration);
				renderedLoop = loop;
			}
			Apply(position - loop * duration);
		}

		internal void Step(float deltaTime)
		{
			if (TargetGone)
			{
				Kill();
				return;
			}
			elapsed += deltaTime;
			float position = elapsed - delay;
			if (position < 0f) return;
			Goto(position);
			if (position >= FullDuration - Epsilon) Finish();
		}

		private void Finish()
		{
			Kill();
			if (onComplete == null) return;
			try
			{
				onComplete();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>A tween of one value of one target, driven through the function its setup returns (0..1).</summary>
	public class Tweener : Tween
	{
		internal readonly UnityEngine.Object target;
		private readonly Func<Action<float>> setup;
		private Action<float> apply;

		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup) : base(duration)
		{
			this.target = target;
			this.setup = setup;
		}

		internal override void Startup() { apply = setup(); }

		internal override void Apply(float position) { apply(duration > 0f ? Math.Min(position / duration, 1f) : 1f); }

		internal override bool TargetGone { get { return target == null; } }
	}

	/// <summary>Tweens laid end to end; it drives them and they leave the frame loop.</summary>
	public class Sequence : Tween
	{
		private readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();

		internal Sequence() : base(0f)
		{
		}

		public Sequence Append(Tween t)
		{
			TweenRunner.Remove(t);
			children.Add(new KeyValuePair<float, Tween>(duration, t));
			duration += t.delay + t.FullDuration;
			return this;
		}

		internal override void Startup()
		{
		}

		internal override void Apply(float position)
		{
			foreach (KeyValuePair<float, Tween> c in children)
			{
				float local = position - c.Key - c.Value.delay;
				if (local >= 0f) c.Value.Goto(Math.Min(local, c.Value.FullDuration));
			}
		}

		internal override bool TargetGone
		{
			get
			{
				foreach (KeyValuePair<float, Tween> c in children) if (c.Value.TargetGone) return true;
				return false;
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		/// <summary>Accepted; easing is linear here.</summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		/// <summary>Loops restart from the start values; -1 loops forever.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	/// <summary>The running tweens, stepped by the engine's frame loop after coroutines.</summary>
	internal static class TweenRunner
	{
		private static readonly List<Tween> tweens = new List<Tween>();

		static TweenRunner()
		{
			Engine.Tick += Step;
			Engine.Resetting += Clear;
		}

		internal static void Add(Tween t) { tweens.Add(t); }

		internal static void Remove(Tween t) { tweens.Remove(t); }

		/// <summary>Kills the running tweens of one target; returns how many.</summary>
		internal static int Kill(UnityEngine.Object target, bool complete)
		{
			int killed = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.active && t is Tweener tweener && tweener.target == target)
				{
					t.Kill(complete);
					killed++;
				}
			}
			return killed;
		}

		private static void Step()
		{
			foreach (Tween t in tweens.ToArray()) if (t.active) t.Step(Time.deltaTime);
		}

		private static void Clear()
		{
			foreach (Tween t in tweens) t.active = false;
			tweens.Clear();
		}
	}
}

namespace DG.Tweening.Core
{
	/// <summary>The typed tween that the value shortcuts (DOMove, DOColor...) return.</summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		internal TweenerCore(UnityEngine.Object target, float duration, Func<Action<float>> setup) : base(target, duration, setup)
		{
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct VectorOptions
	{
	}

	public struct FloatOptions
	{
	}

	public struct ColorOptions
	{
	}

	public struct QuaternionOptions
	{
	}

	public struct NoOptions
	{
	}
}
