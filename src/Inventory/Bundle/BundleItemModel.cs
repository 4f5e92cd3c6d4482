/*
 * Models a store bundle from a PlayFab catalog item. Currencies and item IDs come from the
 * CatalogItemBundleInfo, while the image, value text, one-time flag and time limit come from the
 * custom-data JSON. Each source is optional, and missing parts leave fields at their defaults.
 * CopyMainDataFrom copies every bundle field, so a clone matches its source.
 */
using PlayFab.ClientModels;
using Rarity;
using UnityEngine;

namespace Inventory.Bundle
{
    /// <summary>
    /// Custom-data JSON shape; the flag and the time limit arrive as strings and are parsed as
    /// integers.
    /// </summary>
    public class BundleItemModelRaw
    {
        public string ImageID;
        public string ValueDescription;
        public string IsOneTimeBundle;
        public string TimeLimitForBundle;
    }

    public class BundleItemModel : ItemModel
    {
        public int GemAmount;
        public double XpBoostAmount;
        public double GoldAmount;
        public int StarPointsAmount;
        public string ValueDescription;
        public bool IsOneTimeBundle;
        public int TimeLimitForBundle;

        public string[] ItemIDs;
        public string ImageID;

        public BundleItemModel() { }

        public BundleItemModel(string id, string name, string description, RarityType rarityType, int stackedCount, string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null, CatalogItemBundleInfo bundleInfo = null) : base(id, name, description, ItemType.Bundle, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
        {
            if (bundleInfo != null)
            {
                if (bundleInfo.BundledVirtualCurrencies != null)
                {
                    // Each currency code is read only when present, so absent codes leave the
                    // matching amount at 0; gem and star point amounts are cast to int.
                    if (bundleInfo.BundledVirtualCurrencies.ContainsKey("GM"))
                    {
                        GemAmount = (int)bundleInfo.BundledVirtualCurrencies["GM"];
                    }

                    if (bundleInfo.BundledVirtualCurrencies.ContainsKey("XP"))
                    {
                        XpBoostAmount = bundleInfo.BundledVirtualCurrencies["XP"];
                    }

                    if (bundleInfo.BundledVirtualCurrencies.ContainsKey("GC"))
                    {
                        GoldAmount = bundleInfo.BundledVirtualCurrencies["GC"];
                    }

                    if (bundleInfo.BundledVirtualCurrencies.ContainsKey("SP"))
                    {
                        StarPointsAmount = (int)bundleInfo.BundledVirtualCurrencies["SP"];
                    }
                }

                if (bundleInfo.BundledItems != null)
                {
                    // Item IDs are copied into a new array in bundle order.
                    ItemIDs = new string[bundleInfo.BundledItems.Count];
                    for (int i = 0; i < bundleInfo.BundledItems.Count; i++)
                    {
                        ItemIDs[i] = bundleInfo.BundledItems[i];
                    }
                }
            }

            if(customData!=null)
            {
                BundleItemModelRaw raw = JsonUtility.FromJson<BundleItemModelRaw>(customData);
                if(raw!=null)
                {
                    ImageID = raw.ImageID;
                    ValueDescription = raw.ValueDescription;
                    // Only the value 1 marks a one-time bundle: "1" is true, while "0", an empty
                    // value or a missing value is false, and a non-numeric value makes int.Parse
                    // throw. A missing time limit becomes 0.
                    IsOneTimeBundle = !string.IsNullOrEmpty(raw.IsOneTimeBundle) ? int.Parse(raw.IsOneTimeBundle) == 1 : false;
                    TimeLimitForBundle = !string.IsNullOrEmpty(raw.TimeLimitForBundle) ? int.Parse(raw.TimeLimitForBundle) : 0;
                }
            }
        }

        public override void CopyMainDataFrom(ItemModel source)
        {
            base.CopyMainDataFrom(source);

            // A non-bundle source copies only the base data and returns without error.
            BundleItemModel src = source as BundleItemModel;
            if(src==null)
            {
                return;
            }

            GemAmount = src.GemAmount;
            XpBoostAmount = src.XpBoostAmount;
            GoldAmount = src.GoldAmount;
            StarPointsAmount = src.StarPointsAmount;
            IsOneTimeBundle = src.IsOneTimeBundle;
            TimeLimitForBundle = src.TimeLimitForBundle;
            // ItemIDs is shared by reference with the source.
            ItemIDs = src.ItemIDs;
            ImageID = src.ImageID;
            ValueDescription = src.ValueDescription;
        }

        public override ItemModel Clone()
        {
            BundleItemModel itemModel = new BundleItemModel();
            itemModel.CopyMainDataFrom(this);
            return itemModel;
        }
    }
}
