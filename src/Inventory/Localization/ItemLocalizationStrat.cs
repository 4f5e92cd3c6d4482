/*
 * Contract for one item type's localisation; ItemLocalizationController registers each concrete
 * subclass under Type.
 */
using System;
using UnityEngine;

namespace Inventory.Localization
{
    public abstract class ItemLocalizationStrat
    {
        public abstract Type Type { get; }
        public abstract string GetLocalizedName(ItemModel itemModel);
        public abstract string GetLocalizedDescription(ItemModel itemModel);
    }
}
