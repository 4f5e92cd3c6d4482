// Stand-in for DOTween's shortcut extensions (DG.Tweening): DOMove, DOScale, DORotate, DOLookAt,
// DOJump, shakes and punches on Transform; DOColor, DOFade, DOFillAmount on UI graphics;
// DOFieldOfView on Camera. Each takes its start value when it starts and moves linearly to the
// end value; shakes and punches wave about the start value and end back on it.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// Only Tweeners still in the frame loop whose target matches are killed, so a running
		/// DOJump keeps going, because its tween sits inside a Sequence that has no target; DOTween
		/// gives the jump sequence the transform as its target, so DOKill stops it there.
		/// </summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return TweenRunner.Kill(target, complete);
		}

		/// <summary>
		/// The snapping argument is ignored here, unlike DOTween, which rounds the tweened values
		/// to whole numbers when it is true.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
			{
				Vector3 start = target.position;
				return p => target.position = Lerp(start, endValue, p);
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
			{
				float start = target.position.y;
				return p =>
				{
					Vector3 v = target.position;
					v.y = Lerp(start, endValue, p);
					target.position = v;
				};
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
			{
				Vector3 start = target.localPosition;
				return p => target.localPosition = Lerp(start, endValue, p);
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
			{
				float start = target.localPosition.x;
				return p =>
				{
					Vector3 v = target.localPosition;
					v.x = Lerp(start, endValue, p);
					target.localPosition = v;
				};
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
			{
				float start = target.localPosition.y;
				return p =>
				{
					Vector3 v = target.localPosition;
					v.y = Lerp(start, endValue, p);
					target.localPosition = v;
				};
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
			{
				Vector3 start = target.localScale;
				return p => target.localScale = Lerp(start, endValue, p);
			});
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
			{
				float start = target.localScale.x;
				return p =>
				{
					Vector3 v = target.localScale;
					v.x = Lerp(start, endValue, p);
					target.localScale = v;
				};
			});
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, duration,
				() => Rotation(target.rotation, endValue, mode, q => target.rotation = q));
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, duration,
				() => Rotation(target.localRotation, endValue, mode, q => target.localRotation = q));
		}

		public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return new TweenerCore<Quaternion, Quaternion, NoOptions>(target, duration, () =>
			{
				Quaternion start = target.rotation;
				return p => target.rotation = Nlerp(start, endValue, p);
			});
		}

		/// <summary>Turns the transform's forward toward the point, up staying up.</summary>
		public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				Quaternion start = target.rotation;
				Vector3 dir = towards - target.position;
				Quaternion end = dir.sqrMagnitude < 1e-10f ? start : Quaternion.LookRotation(dir);
				return p => target.rotation = Nlerp(start, end, p);
			});
		}

		/// <summary>Moves to the end position while hopping numJumps times, jumpPower high.</summary>
		public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			return DOTween.Sequence().Append(new Tweener(target, duration, () =>
			{
				Vector3 start = target.position;
				return p =>
				{
					float hop = p * Math.Max(numJumps, 1) % 1f;
					target.position = p >= 1f ? endValue : Lerp(start, endValue, p) + Vector3.up * (jumpPower * 4f * hop * (1f - hop));
				};
			}));
		}

		/// <summary>
		/// The shake follows one fixed diagonal with ten waves that fade out; DOTween shakes in
		/// random directions.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 start = target.localPosition;
				return p =>
				{
					float w = strength * Wave(p, 10, true);
					target.localPosition = start + new Vector3(w, -w, 0f);
				};
			});
		}

		/// <summary>
		/// The randomness argument is ignored here: the three axes swing together in a fixed
		/// pattern, while DOTween picks random shake directions.
		/// </summary>
		public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
		{
			return new Tweener(target, duration, () =>
			{
				Quaternion start = target.localRotation;
				return p =>
				{
					float w = strength * Wave(p, vibrato, fadeOut);
					target.localRotation = p >= 1f ? start : start * Quaternion.Euler(w, -w, w);
				};
			});
		}

		/// <summary>
		/// Elasticity is ignored here, while DOTween uses it to set how far the punch swings back
		/// past the start value.
		/// </summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 start = target.localScale;
				return p => target.localScale = p >= 1f ? start : start + punch * Wave(p, vibrato, true);
			});
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
		{
			return new TweenerCore<Color, Color, ColorOptions>(target, duration, () =>
			{
				Color start = target.color;
				return p => target.color = p >= 1f ? endValue : new Color(
					Lerp(start.r, endValue.r, p), Lerp(start.g, endValue.g, p), Lerp(start.b, endValue.b, p), Lerp(start.a, endValue.a, p));
			});
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
		{
			return new TweenerCore<Color, Color, ColorOptions>(target, duration, () =>
			{
				float start = target.color.a;
				return p =>
				{
					Color c = target.color;
					c.a = Lerp(start, endValue, p);
					target.color = c;
				};
			});
		}

		public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
		{
			return new TweenerCore<float, float, FloatOptions>(target, duration, () =>
			{
				float start = target.fillAmount;
				return p => target.fillAmount = Lerp(start, endValue, p);
			});
		}

		public static TweenerCore<float, float, FloatOptions> DOFieldOfView(this Camera target, float endValue, float duration)
		{
			return new TweenerCore<float, float, FloatOptions>(target, duration, () =>
			{
				float start = target.fieldOfView;
				return p => target.fieldOfView = Lerp(start, endValue, p);
			});
		}

		private static float Lerp(float a, float b, float p) { return p >= 1f ? b : a + (b - a) * p; }

		private static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return p >= 1f ? b : a + (b - a) * p; }

		/// <summary>An oscillation of vibrato full waves over the tween, 0 at both ends, fading if asked.</summary>
		private static float Wave(float p, int vibrato, bool fadeOut)
		{
			if (p >= 1f) return 0f;
			return (float)Math.Sin(2.0 * Math.PI * Math.Max(vibrato, 1) * p) * (fadeOut ? 1f - p : 1f);
		}

		/// <summary>
		/// Euler rotation as DOTween does it: Fast turns each axis the short way, FastBeyond360 the
		/// full given difference, LocalAxisAdd adds the angles about the start's own axes.
		/// </summary>
		private static Action<float> Rotation(Quaternion start, Vector3 endValue, RotateMode mode, Action<Quaternion> set)
		{
			if (mode == RotateMode.LocalAxisAdd) return p => set(start * Quaternion.Euler(endValue * Math.Min(p, 1f)));
			Vector3 from = start.eulerAngles;
			Vector3 diff = endValue - from;
			if (mode == RotateMode.Fast) diff = new Vector3(ShortWay(diff.x), ShortWay(diff.y), ShortWay(diff.z));
			return p => set(p >= 1f ? Quaternion.Euler(endValue) : Quaternion.Euler(from + diff * p));
		}

		private static float ShortWay(float degrees)
		{
			degrees %= 360f;
			if (degrees > 180f) return degrees - 360f;
			if (degrees < -180f) return degrees + 360f;
			return degrees;
		}

		/// <summary>Normalized blend the short way round; exactly the end at p = 1.</summary>
		private static Quaternion Nlerp(Quaternion a, Quaternion b, float p)
		{
			if (p >= 1f) return b;
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
			float x = a.x + (sign * b.x - a.x) * p;
			float y = a.y + (sign * b.y - a.y) * p;
			float z = a.z + (sign * b.z - a.z) * p;
			float w = a.w + (sign * b.w - a.w) * p;
			float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
			return n < 1e-6f ? b : new Quaternion(x / n, y / n, z / n, w / n);
		}
	}
}
