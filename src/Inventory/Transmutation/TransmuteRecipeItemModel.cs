/*
 * Builds a transmute recipe item from JSON custom data, turning its comma-separated ingredient,
 * result and drop-table fields into typed arrays and enums. Parsing and validation happen once in
 * the constructor, which throws on malformed data. Copying and cloning then carry the parsed
 * results across without parsing again.
 */
using System;
using UnityEngine;

namespace Inventory.Transmutation
{
    public class TransmuteRecipeItemModel : ItemModel
    {
        public TransmuteIngredientType[] IngredientTypeKeys;
        public string[] IngredientValues;
        public TransmuteResultType TransmuteResultType;
        public string TransmuteResultValue;
        public Rarity.RarityType[] DropTableRarities;
        public int NumSpecificItemIDs;

        /// <summary>
        /// Used by Clone; the fields are filled afterwards by CopyMainDataFrom.
        /// </summary>
        public TransmuteRecipeItemModel() {}

        public TransmuteRecipeItemModel(string id, string name, string description, Rarity.RarityType rarityType, 
            int stackedCount, string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null) 
            : base(id, name, description, ItemType.TransmuteRecipe, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
        {
            // Without custom data the recipe fields stay unset; for example, IngredientTypeKeys
            // remains null.
            if (customData != null)
            {
                TransmuteRecipeRaw raw = JsonUtility.FromJson<TransmuteRecipeRaw>(customData);
                // Keys and values are parallel lists: keys "1,2" with values "x,y" pair 1 with x
                // and 2 with y. Trim applies to the whole string, not to each entry.
                var keys = raw.IngredientTypeKeys.Trim().Split(',');
                var vals = raw.IngredientValues.Trim().Split(',');

                if (keys.Length != vals.Length)
                    throw new Exception("Key Value mismatch.");
                    
                IngredientTypeKeys = new TransmuteIngredientType[keys.Length];
                IngredientValues = new string[keys.Length];
                for (int i = 0; i < keys.Length; i++)
                {
                    // Key numbers are cast without a range check. Only a BuffCardRarity value and
                    // the result type are checked against their enums.
                    IngredientTypeKeys[i] = (TransmuteIngredientType)int.Parse(keys[i]);

                    if (IngredientTypeKeys[i] == TransmuteIngredientType.BuffCardRarity && !Enum.IsDefined(typeof(Rarity.RarityType), int.Parse(vals[i])))
                        throw new Exception("Invalid BuffCard Rarity Specified.");

                    // Counts how many ingredients name a specific item ID; the count starts at 0
                    // and is incremented only here.
                    if (IngredientTypeKeys[i] == TransmuteIngredientType.ItemID)
                        NumSpecificItemIDs++;
                    
                    IngredientValues[i] = vals[i];
                }
                
                // Validated before the cast, so an undefined number throws instead of producing an
                // out-of-range enum value.
                if (!Enum.IsDefined(typeof(TransmuteResultType), int.Parse(raw.TransmuteResultType)))
                    throw new Exception("Invalid TransmuteResultType specified.");
                
                TransmuteResultType = (TransmuteResultType)int.Parse(raw.TransmuteResultType);
                TransmuteResultValue = raw.TransmuteResultValue;

                // Drop table rarities are optional. When present, each entry is cast without
                // validation; when absent, the array stays null.
                if (!string.IsNullOrEmpty(raw.DropTableRarities))
                {
                    string[] rarities = raw.DropTableRarities.Trim().Split(',');
                    DropTableRarities = new Rarity.RarityType[rarities.Length];
                    for (int i = 0; i < rarities.Length; i++)
                    {
                        DropTableRarities[i] = (Rarity.RarityType)int.Parse(rarities[i]);
                    }
                }
            }
        }

        public class TransmuteRecipeRaw
        {
            public string IngredientTypeKeys;
            public string IngredientValues;
            public string TransmuteResultType;
            public string TransmuteResultValue;
            public string DropTableRarities;
        }
         
        /// <summary>
        /// Rejects any other ItemModel type before copying, so a recipe can't be filled from a
        /// plain item. The arrays are shared with the source, not copied.
        /// </summary>
        public override void CopyMainDataFrom(ItemModel source)
        {
            if (!(source is TransmuteRecipeItemModel transmuteRecipeItemModel))
                throw new Exception("Must be TransmuteRecipeItemModel");
            
            base.CopyMainDataFrom(source);
            IngredientTypeKeys = transmuteRecipeItemModel.IngredientTypeKeys;
            IngredientValues = transmuteRecipeItemModel.IngredientValues;
            TransmuteResultType = transmuteRecipeItemModel.TransmuteResultType;
            TransmuteResultValue = transmuteRecipeItemModel.TransmuteResultValue;
            DropTableRarities = transmuteRecipeItemModel.DropTableRarities;
            NumSpecificItemIDs = transmuteRecipeItemModel.NumSpecificItemIDs;
        }
        
        /// <summary>
        /// Creates the subclass so that the type check in CopyMainDataFrom passes and the recipe
        /// data survives cloning.
        /// </summary>
        public override ItemModel Clone()
        {
            TransmuteRecipeItemModel newItemModel = new TransmuteRecipeItemModel();
            newItemModel.CopyMainDataFrom(this);
            return newItemModel;
        }
    }
}
