using System;
using System.Collections.Generic;
using Inventory;
using Inventory.Buffs;

namespace Player
{
	/// <summary>
	/// Tracks buffs applied from items, keyed by item ID and grouped by target type and effect
	/// type. Expired buffs are pruned lazily whenever a query runs.
	/// </summary>
	public class ActiveItemBuffsCollection
	{
		public event Action<BuffModel> BuffApplied;
		public event Action<BuffModel> BuffRemoved;

		/// <summary>
		/// One buff per item ID. A second apply for the same ID is ignored, so each grouped list
		/// holds a given buff only once.
		/// </summary>
		private Dictionary<string, BuffModel> itemModelIDToBuffModel = new Dictionary<string, BuffModel>();
		private Dictionary<BuffTargetType, List<BuffModel>> targetTypeToBuffModelsList = new Dictionary<BuffTargetType, List<BuffModel>>();
		private Dictionary<BuffEffectType, List<BuffModel>> effectTypeToBuffModelsList = new Dictionary<BuffEffectType, List<BuffModel>>();
		/// <summary>
		/// Counts the active buffs that have a nonzero expiry, so RemoveExpired can return at once
		/// when none of them can lapse.
		/// </summary>
		private int numBuffsWithExpiry;
		/// <summary>
		/// Reused between calls so entries are not removed while the dictionary is being
		/// enumerated. It is cleared after each pass.
		/// </summary>
		private List<string> staleIDs = new List<string>();

		public void ApplyBuffFromItem(ItemModel itemModel)
		{
			// Validate item has a BuffModel instance
			if(itemModel.BuffModel == null)
			{
				throw new Exception("ItemModel with ID "+itemModel.ID+" doesn\'t contain a buff.");
			}

			// Ignore if already applied!
			if(itemModelIDToBuffModel.ContainsKey(itemModel.ID))
			{
				UnityEngine.Debug.LogWarning("Buff from ItemID "+itemModel.ID+" is already applied.  Ignoring.");
				return;
			}

			// Resolve the buff's starting time
			DateTime dtNow = DateTime.Now;
			// Whole seconds since 0001-01-01 (DateTime ticks), in local time. PurchaseExpirySec
			// and BuffDurationSec are compared on this same scale.
			long nowSecTime = dtNow.Ticks/TimeSpan.TicksPerSecond;

			// If the item was a temporary purchase and has expired, then ignore it!
			if(itemModel.PurchaseExpirySec != 0 && nowSecTime >= itemModel.PurchaseExpirySec)
			{
				UnityEngine.Debug.LogWarning("ItemModel "+itemModel.ID+" purchase has expired. Ignoring Buffs.");
				return;
			}

			// Resolve the buff's ending time
			long timerExpryTimeSec = itemModel.BuffModel.BuffDurationSec != 0 ? nowSecTime + itemModel.BuffModel.BuffDurationSec : 0;
			if(itemModel.PurchaseExpirySec != 0)
			{
				// Use the item purchase expiry time if it is earlier than the calculated expiry time
				if(timerExpryTimeSec == 0 || itemModel.PurchaseExpirySec < timerExpryTimeSec)
				{
					timerExpryTimeSec = itemModel.PurchaseExpirySec;
				}
			}

			// Apply the buff now
			itemModel.BuffModel.Activate(nowSecTime, timerExpryTimeSec);
			itemModelIDToBuffModel.Add(itemModel.ID, itemModel.BuffModel);
			itemModel.BuffModel.IsEquipped = true;

			// Note how many buffs we have that can expire
			if(itemModel.BuffModel.ExpiryTimeSec > 0)
			{
				numBuffsWithExpiry++;
			}

			// Group with other buff models based on their target-type
			List<BuffModel> targetBuffTypeList = null;
			if(targetTypeToBuffModelsList.ContainsKey(itemModel.BuffModel.BuffTargetType))
			{
				targetBuffTypeList = targetTypeToBuffModelsList[itemModel.BuffModel.BuffTargetType];
			}
			else
			{
				targetBuffTypeList = new List<BuffModel>();
				targetTypeToBuffModelsList.Add(itemModel.BuffModel.BuffTargetType, targetBuffTypeList);
			}
			targetBuffTypeList.Add(itemModel.BuffModel);

			// Group with other buff models based on their effect-type
			List<BuffModel> effectBuffTypeList = null;
			if(effectTypeToBuffModelsList.ContainsKey(itemModel.BuffModel.BuffEffectType))
			{
				effectBuffTypeList = effectTypeToBuffModelsList[itemModel.BuffModel.BuffEffectType];
			}
			else
			{
				effectBuffTypeList = new List<BuffModel>();
				effectTypeToBuffModelsList.Add(itemModel.BuffModel.BuffEffectType, effectBuffTypeList);
			}
			effectBuffTypeList.Add(itemModel.BuffModel);

			// Notify
			if(BuffApplied != null)
			{
				BuffApplied(itemModel.BuffModel);
			}
		}

		public bool IsBuffAppliedFromItem(ItemModel itemModel)
		{
			return itemModelIDToBuffModel.ContainsKey(itemModel.ID);
		}

		public void RemoveBuffByItemID(string itemID)
		{
			if(!itemModelIDToBuffModel.ContainsKey(itemID))
			{
				return;
			}

			// Remove buff from our lookups
			BuffModel buffModel = itemModelIDToBuffModel[itemID];
			buffModel.IsEquipped = false;
			itemModelIDToBuffModel.Remove(itemID);
			// Emptied group lists are left in the dictionaries. The getters therefore return an
			// empty list for these keys rather than a fresh one.
			targetTypeToBuffModelsList[buffModel.BuffTargetType].Remove(buffModel);
			effectTypeToBuffModelsList[buffModel.BuffEffectType].Remove(buffModel);

			// Note how many buffs have an expiry
			if(buffModel.ExpiryTimeSec > 0)
			{
				numBuffsWithExpiry--;
			}

			// Notify
			if(BuffRemoved != null)
			{
				BuffRemoved(buffModel);
			}
		}

		/// <summary>
		/// Returns the live internal list when the key exists. Callers that change it change the
		/// collection's own state.
		/// </summary>
		public List<BuffModel> GetBuffModelsByTargetType(BuffTargetType buffTargetType)
		{
			RemoveExpired();
			return targetTypeToBuffModelsList.ContainsKey(buffTargetType) ? targetTypeToBuffModelsList[buffTargetType] : new List<BuffModel>();
		}

		public List<BuffModel> GetBuffModelsByEffectType(BuffEffectType buffEffectType)
		{
			RemoveExpired();
			return effectTypeToBuffModelsList.ContainsKey(buffEffectType) ? effectTypeToBuffModelsList[buffEffectType] : new List<BuffModel>();
		}

		/// <summary>
		/// Returns a new list that the caller may keep or modify.
		/// </summary>
		public List<BuffModel> GetBuffModelsByTargetThenEffect(BuffTargetType buffTargetType, BuffEffectType buffEffectType)
		{
			RemoveExpired();
			if(!targetTypeToBuffModelsList.ContainsKey(buffTargetType))
			{
				return new List<BuffModel>();
			}
			List<BuffModel> targetTypeList = targetTypeToBuffModelsList[buffTargetType];
			List<BuffModel> result = new List<BuffModel>();
			for(int i = 0; i < targetTypeList.Count; i++)
			{
				if(targetTypeList[i].BuffEffectType == buffEffectType)
				{
					result.Add(targetTypeList[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// Removal is two-phase because RemoveBuffByItemID changes itemModelIDToBuffModel, which
		/// cannot be altered during the foreach.
		/// </summary>
		public void RemoveExpired()
		{
			if(numBuffsWithExpiry == 0)
			{
				return;
			}

			foreach(KeyValuePair<string, BuffModel> keyValuePair in itemModelIDToBuffModel)
			{
				// Check if the buff has expired, then queue it up for removal.
				if(!keyValuePair.Value.IsActive())
				{
					staleIDs.Add(keyValuePair.Key);
				}
			}

			// Remove stale buffs
			if(staleIDs.Count > 0)
			{
				for(int i = 0; i < staleIDs.Count; i++)
				{
					RemoveBuffByItemID(staleIDs[i]);
				}
				staleIDs.Clear();
			}
		}
	}
}
