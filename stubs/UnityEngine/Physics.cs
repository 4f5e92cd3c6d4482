// Stand-in for Unity's physics components (Collider, BoxCollider, Rigidbody) and their enums.
// There is no simulation: they hold what the code sets (AddForce adds to the held velocity).
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionZ = 8 }

	public enum ForceMode { Impulse = 1 }

	public class Collider : Component
	{
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public sealed class Rigidbody : Component
	{
		private Vector3 velocity;

		public RigidbodyConstraints constraints { get; set; }

		/// <summary>An impulse changes the velocity at once (mass 1); a force over one physics step.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity = velocity + (mode == ForceMode.Impulse ? force : force * Time.deltaTime);
		}
	}
}
