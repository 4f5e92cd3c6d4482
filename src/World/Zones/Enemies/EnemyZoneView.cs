/*
 * Tags an enemy GameObject with its type ID and lazily caches its Transform and EnemyAnimator;
 * Unity adds the required EnemyAnimator together with this component.
 */
namespace World.Zones.Enemies {
	using UnityEngine;

	[RequireComponent(typeof(EnemyAnimator))]
	public class EnemyZoneView : MonoBehaviour {

		/// <summary>
		/// Set by the initializer and the factory; the factory and Unregister compare it to decide
		/// reuse and ownership.
		/// </summary>
		public string EnemyID;

		private Transform _transformRef;
		public Transform TransformRef {
			get {
				if (_transformRef == null) {
					_transformRef = transform;
				}
				return _transformRef;
			}
		}

		private EnemyAnimator enemyAnimator;
		public EnemyAnimator EnemyAnimator {
			get {
				if (enemyAnimator == null) {
					enemyAnimator = GetComponent<EnemyAnimator>();
				}
				return enemyAnimator;
			}
		}
	} 
}
