/*
 * Pools EnemyZoneViews of one enemy ID under a dedicated root GameObject. New instances are built
 * through the shared factory, and freed ones are hidden by deactivating them. Destroy removes the
 * ID's initializer and the root together with every instance under it.
 */
namespace World.Zones.Enemies {
	using UnityEngine;
	using Utils;
	using DIFramework;

	public class EnemyZoneViewPool : ObjectPool<EnemyZoneView> {
		public string EnemyID { get; private set; }

		private Transform poolRootTransform;
		private EnemyZoneViewFactory enemyZoneViewFactory;

		public EnemyZoneViewPool(string enemyID, Transform poolCollectionRootTrans) {
			EnemyID = enemyID;

			enemyZoneViewFactory = AppContext.Container.GetRegisteredInstance<EnemyZoneViewFactory>();

			//create root transform to house stuff:
			GameObject go = new GameObject(enemyID);
			poolRootTransform = go.transform;
			poolRootTransform.SetParent(poolCollectionRootTrans, false);
		}

		protected override void onGet(EnemyZoneView instance) {
			instance.gameObject.SetActive(true);
		}

		protected override EnemyZoneView instantiate() {
			// Names use the count of instances created so far, so with ID "Bat" the first is
			// "Bat_0".
			GameObject go = new GameObject(EnemyID + "_" + instances.Count);
			enemyZoneViewFactory.Initialize(go, EnemyID);
			// Initialize has just added the EnemyZoneView, so this lookup finds it.
			EnemyZoneView poolInstance = go.GetComponent<EnemyZoneView>();
			poolInstance.transform.SetParent(poolRootTransform, false);
			return poolInstance;
		}

		protected override void onFreed(EnemyZoneView instance) {
			instance.gameObject.SetActive(false);
		}

		public void Destroy() {
			enemyZoneViewFactory.DestroyAllWithID(EnemyID);
			// Destroying the root GameObject also destroys every pooled instance parented under
			// it, active or not.
			Object.Destroy(poolRootTransform.gameObject);
		}
	} 
}
