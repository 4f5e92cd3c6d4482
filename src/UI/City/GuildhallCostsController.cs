/*
 * Caches, for each registered guildhall, the total capacity and spawn-time upgrade costs computed
 * by BuyMultipleController, and raises events after each per-guildhall and bulk refresh. A
 * guildhall must be added with AddGuildhall before its costs are updated or read. The getters
 * return the cached value, which is 0 until the first update. A change of the buy multiplier
 * recomputes both kinds of cost for every registered guildhall.
 */
using System;
using System.Collections.Generic;
using BuyMultiple;
using DIFramework;
using World.Zones.Guildhalls;

namespace UI.City
{
	/// <summary>
	/// Cached totals for one guildhall, filled in by the update methods.
	/// </summary>
	public class GuildhallUpgradeCostsPair
	{
		public double TotalCapacityUpgradeCost;
		public double TotalSpawnUpgradeCost;
	}

	public class GuildhallCostsController
	{
		public event Action AllCapacityCostsUpdated;
		public event Action<GuildhallModel> GuildhallCapacityCostUpdated;
		public event Action AllSpawnCostsUpdated;
		public event Action<GuildhallModel> GuildhallSpawnCostUpdated;

		private BuyMultipleController buyMultipleController;
		private Dictionary<GuildhallModel, GuildhallUpgradeCostsPair> guildhallModelToCosts = new Dictionary<GuildhallModel, GuildhallUpgradeCostsPair>();

		public GuildhallCostsController()
		{
			// The subscription is made once per instance and Clear does not remove it.
			buyMultipleController = AppContext.Container.GetRegisteredInstance<BuyMultipleController>();
			buyMultipleController.MultiplierChanged += onBuyMultiplierChanged;
		}

		/// <summary>
		/// Both cost kinds are fetched again from the controller, which supplies the multiplied
		/// totals.
		/// </summary>
		private void onBuyMultiplierChanged(int multiplier)
		{
			UpdateCapacityCosts();
			UpdateSpawnTimeCosts();
		}

		public void Clear()
		{
			guildhallModelToCosts.Clear();
		}

		public void AddGuildhall(GuildhallModel guildhallModel)
		{
			// Registering the same model twice throws.
			if (guildhallModelToCosts.ContainsKey(guildhallModel))
			{
				throw new Exception("Entry already exists.");
			}

			guildhallModelToCosts.Add(guildhallModel, new GuildhallUpgradeCostsPair());
		}

		public void UpdateCapacityCosts()
		{
			// With no guildhalls registered, the method returns without raising
			// AllCapacityCostsUpdated; UpdateSpawnTimeCosts behaves the same way.
			if (guildhallModelToCosts.Count == 0)
			{
				return;
			}

			// Each guildhall's own event fires before the bulk event.
			foreach (var kvp in guildhallModelToCosts)
			{
				UpdateCapacityCostForGuildhall(kvp.Key);
			}

			if (AllCapacityCostsUpdated != null)
			{
				AllCapacityCostsUpdated();
			}
		}

		public void UpdateCapacityCostForGuildhall(GuildhallModel guildhallModel)
		{
			// Throws KeyNotFoundException for a guildhall that was not added.
			guildhallModelToCosts[guildhallModel].TotalCapacityUpgradeCost = buyMultipleController.GetCostForGuildhallCapacity(guildhallModel);

			if (GuildhallCapacityCostUpdated != null)
			{
				GuildhallCapacityCostUpdated(guildhallModel);
			}
		}

		public void UpdateSpawnTimeCosts()
		{
			if (guildhallModelToCosts.Count == 0)
			{
				return;
			}

			foreach (var kvp in guildhallModelToCosts)
			{
				UpdateSpawnTurnsCostForGuildhall(kvp.Key);
			}

			if (AllSpawnCostsUpdated != null)
			{
				AllSpawnCostsUpdated();
			}
		}

		public void UpdateSpawnTurnsCostForGuildhall(GuildhallModel guildhallModel)
		{
			guildhallModelToCosts[guildhallModel].TotalSpawnUpgradeCost = buyMultipleController.GetCostForGuildhallSpawnTime(guildhallModel);

			if (GuildhallSpawnCostUpdated != null)
			{
				GuildhallSpawnCostUpdated(guildhallModel);
			}
		}

		/// <summary>
		/// Reads the cache only and does not recompute the cost.
		/// </summary>
		public double GetCapacityCostForGuildhall(GuildhallModel guildhallModel)
		{
			return guildhallModelToCosts[guildhallModel].TotalCapacityUpgradeCost;
		}

		public double GetSpawnTimeCostForGuildhall(GuildhallModel guildhallModel)
		{
			return guildhallModelToCosts[guildhallModel].TotalSpawnUpgradeCost;
		}
	}
}
