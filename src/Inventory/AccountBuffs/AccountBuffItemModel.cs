/*
 * An inventory item holding an account buff. Its optional custom JSON is read twice, once into a
 * BuffModel and once into BuffViewAssetsData, so one JSON object carries both the buff's stats and
 * its card image settings.
 */
using Inventory.Buffs;
using UnityEngine;

namespace Inventory.AccountBuffs
{
    public class AccountBuffItemModel : ItemModel
    {
        public BuffViewAssetsData BuffViewAssetsData;

        public AccountBuffItemModel() : base()
        {
        }

        public AccountBuffItemModel(string id, string name, string description, Rarity.RarityType rarityType, int stackedCount, string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null)
            : base(id, name, description, ItemType.AccountBuff, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
        {
            if(customData != null)
            {
                // FromRaw yields null when the JSON has none of the buff's core fields, while the
                // view data is still read from the same JSON.
                BuffModel = BuffModel.FromRaw(customData);
                BuffViewAssetsData = JsonUtility.FromJson<BuffViewAssetsData>(customData);
            }
        }

        public override ItemModel Clone()
        {
            AccountBuffItemModel clone = new AccountBuffItemModel();
            clone.CopyMainDataFrom(this);
            clone.BuffViewAssetsData = BuffViewAssetsData == null ? null : BuffViewAssetsData.Clone();
            return clone;
        }
    }
}
