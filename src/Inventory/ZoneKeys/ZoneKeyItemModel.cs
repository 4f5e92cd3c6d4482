/*
 * Model for a zone key item: it reads zone index and unlock condition from JSON custom data,
 * copies and clones itself, and takes gilding data from a string dictionary.
 */
using System;
using System.Collections.Generic;
using Rarity;
using UnityEngine;
using Unlocks;

namespace Inventory.ZoneKeys
{
	/// <summary>
	/// JSON shape for custom data; ZoneIndex arrives as a string and is parsed to int in the
	/// constructor.
	/// </summary>
	public class ZoneKeyItemModelRaw
	{
		public string ZoneIndex;
	}

	public class ZoneKeyItemModel : ItemModel
	{
		const string GILDING_DATA_KEY = "GildingData";

		public int ZoneIndex;
		public string RawGildingData;

		public ZoneKeyItemModel() : base() { }
		public ZoneKeyItemModel(string id, string name, string description, RarityType rarityType, int stackedCount, string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null) :
			base(id, name, description, ItemType.ZoneKey, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
		{
			// With null customData, ZoneIndex stays 0 and UnlockCondition is left unset.
			if(customData != null)
			{
				UnlockCondition = UnlockCondition.FromRaw(customData);

				ZoneKeyItemModelRaw rawCastle = JsonUtility.FromJson<ZoneKeyItemModelRaw>(customData);

				// int.Parse throws if ZoneIndex is missing or not numeric.
				ZoneIndex =  int.Parse(rawCastle.ZoneIndex);
			}
		}

		public override void CopyMainDataFrom(ItemModel source)
		{
			ZoneKeyItemModel sourceCastle = source as ZoneKeyItemModel;

			if(sourceCastle == null)
				throw new Exception("Must be ZoneKeyItemModel");

			base.CopyMainDataFrom(source);

			// RawGildingData is not copied here, so a Clone starts with no gilding.
			this.ZoneIndex = sourceCastle.ZoneIndex; 
		}

		public override ItemModel Clone()
		{
			ZoneKeyItemModel clone = new ZoneKeyItemModel();

			clone.CopyMainDataFrom(this);

			return clone;
		}

		public void ParseGildingData(Dictionary<string, string> customData)
		{
			// A null dictionary or a missing key leaves any existing RawGildingData unchanged.
			if(customData == null || customData.ContainsKey(GILDING_DATA_KEY) == false)
				return;

			RawGildingData = customData[GILDING_DATA_KEY];
		}
	}
}
