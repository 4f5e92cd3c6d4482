/*
 * Shares one EnemyZoneViewPool per enemy ID among callers by reference counting. Each
 * ReferencetPoolByEnemyID call counts up and each ReleasePoolReference counts down. A pool is
 * removed and destroyed when its count reaches zero. All pools sit under a single root object.
 */
namespace World.Zones.Enemies {
	using UnityEngine;
	using System.Collections.Generic;

	public class EnemyZoneViewPoolCollection {
		private Transform poolCollectionRootTrans;

		public EnemyZoneViewPoolCollection(Transform parentTransform) {
			GameObject go = new GameObject("EnemyZoneViewPoolCollection");
			poolCollectionRootTrans = go.transform;
			poolCollectionRootTrans.SetParent(parentTransform, false);
		}

		private Dictionary<string, PoolReference> enemyIDToPoolReference = new Dictionary<string, PoolReference>();

		public EnemyZoneViewPool ReferencetPoolByEnemyID(string enemyID) {
			PoolReference poolReference = null;
			if (!enemyIDToPoolReference.ContainsKey(enemyID)) {
				poolReference = new PoolReference();
				poolReference.EnemeyZoneViewPool = new EnemyZoneViewPool(enemyID, poolCollectionRootTrans);

				enemyIDToPoolReference.Add(enemyID, poolReference);
			} else {
				poolReference = enemyIDToPoolReference[enemyID];
			}
			poolReference.ReferenceCount++;

			return poolReference.EnemeyZoneViewPool;
		}

		public void ReleasePoolReference(EnemyZoneViewPool enemyZoneViewPool) {
			// Throws if the pool's ID isn't held, for example after its final release.
			PoolReference poolReference = enemyIDToPoolReference[enemyZoneViewPool.EnemyID];
			poolReference.ReferenceCount--;
			// Two references then two releases: 2→1 keeps the pool, 1→0 destroys it, and a later
			// request builds a fresh one.
			if (poolReference.ReferenceCount == 0) {
				enemyIDToPoolReference.Remove(enemyZoneViewPool.EnemyID);
				poolReference.EnemeyZoneViewPool.Destroy();
			}
		}

		private class PoolReference {
			public int ReferenceCount;
			public EnemyZoneViewPool EnemeyZoneViewPool;
		}
	} 
}
