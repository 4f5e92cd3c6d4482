/*
 * Keeps one EnemyComponentInitializer per enemy ID, created on first request. It uses that
 * initializer either to set up a new GameObject or to switch an existing view over to another ID.
 */
namespace World.Zones.Enemies {
	using UnityEngine;
	using System.Collections.Generic;

	public class EnemyZoneViewFactory {
		private Dictionary<string, EnemyComponentInitializer> enemyIDToInitializer = new Dictionary<string, EnemyComponentInitializer>();

		private EnemyComponentInitializer getInitializer(string enemyID) {
			if (enemyIDToInitializer.ContainsKey(enemyID)) {
				return enemyIDToInitializer[enemyID];
			} else {
				EnemyComponentInitializer initializer = new EnemyComponentInitializer(enemyID);
				enemyIDToInitializer.Add(enemyID, initializer);
				return initializer;
			}
		}

		//Intended for use with Pool, should only be called once per Pool instance
		public void Initialize(GameObject gameObject, string enemyID) {
			// Three cases: a view with the same ID is left alone with a warning, a view with
			// another ID is moved over, and an object without a view gets fresh setup.
			EnemyZoneView enemyZoneView = gameObject.GetComponent<EnemyZoneView>();
			if (enemyZoneView != null) {
				if (enemyZoneView.EnemyID == enemyID) {
					Debug.LogWarning("Attempted to repurpose GuildianAnimator of same type. Ignoring.");
					return;
				} else {
					// The old ID's initializer must still be in the map or the indexer throws.
					// Unregistering must happen before EnemyID changes, because Unregister checks
					// that the ID matches.
					enemyIDToInitializer[enemyZoneView.EnemyID].Unregister(enemyZoneView);
					enemyZoneView.EnemyID = enemyID;
					getInitializer(enemyID).RepurposeComponents(enemyZoneView);
				}
			} else {
				getInitializer(enemyID).InitializeComponents(gameObject);
			}
		}

		/// <summary>
		/// Unknown IDs are ignored; a later request for the same ID builds a new initializer and
		/// reloads its assets.
		/// </summary>
		public void DestroyAllWithID(string enemyID) {
			if (enemyIDToInitializer.ContainsKey(enemyID)) {
				enemyIDToInitializer[enemyID].Destroy();
				enemyIDToInitializer.Remove(enemyID);
			}
		}
	} 
}
