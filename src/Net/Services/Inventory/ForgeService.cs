/*
 * Drives forging through two cloud script calls: one grants the forged result and reports it as a
 * category and an item id, and the other consumes the ingredient instances. Both requests carry
 * the stored revision option and have PlayStream events enabled. The grant reports through its two
 * events, while the consume request raises no event.
 */
using System;
using System.Collections.Generic;
using Net.Connection;
using PlayFab;
using PlayFab.ClientModels;
using Client = PlayFab.PlayFabClientAPI;

namespace Net.Services.Inventory
{
    public class ForgeService
    {
        public event Action<string, string> ForgedItemGranted;
        public event Action GrantForgedItemFailed;

        PlayFabConnection connection;
        CloudScriptRevisionOption cloudScriptRevision;
        string catalogVersion;

        public ForgeService(PlayFabConnection connection, CloudScriptRevisionOption cloudScriptRevision, string catalogVersion)
        {
            this.connection = connection;
            this.cloudScriptRevision = cloudScriptRevision;
            this.catalogVersion = catalogVersion;
        }

        /// <summary>
        /// Both arguments are passed through unchanged to the cloud script, together with the
        /// stored catalog version.
        /// </summary>
        public void GrantForgedItem(string resultID, bool isResultDropTable)
        {
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "grantForgedItem",
                FunctionParameter = new
                {
                    resultID = resultID,
                    isResultDropTable = isResultDropTable,
                    catalogVersion = catalogVersion,
                },
                GeneratePlayStreamEvent = true,
                RevisionSelection = cloudScriptRevision
            };

            Client.ExecuteCloudScript(request, onForgedItemGranted, onGrantForgedItemFailed);
        }

        void onGrantForgedItemFailed(PlayFabError error)
        {
            if (GrantForgedItemFailed != null)
            {
                GrantForgedItemFailed();
            }
        }

        void onForgedItemGranted(ExecuteCloudScriptResult result)
        {
            if (ForgedItemGranted != null)
            {
                var jsonResult = InventoryNetUtils.ParseCloudScriptResult(result);
                // The result text is trimmed first, so surrounding whitespace cannot leave a
                // padded value; a null or blank result is reported as a grant failure.
                string trimmedJsonResult = string.IsNullOrEmpty(jsonResult) ? null : jsonResult.Trim();

                if (string.IsNullOrEmpty(trimmedJsonResult))
                {
                    onGrantForgedItemFailed(null);
                    return;
                }
                
                // The text is read as category, colon, item id: for "weapon:sword_01" the split
                // gives category "weapon" and itemID "sword_01", and any text after a second colon
                // is dropped.
                string[] split = trimmedJsonResult.Split(':');
                string category = split[0];
                string itemID = split[1];

                ForgedItemGranted(category, itemID);
            }
        }


        /* Consume Ingredients */
        public void ConsumeForgingIngredients(string[] itemInstanceIDs)
        {
            // Duplicate instance ids are collapsed into one entry with a count, and the two lists
            // stay aligned by index: ["a","b","a"] becomes ids ["a","b"] and counts [2,1], while
            // an empty input sends two empty arrays.
            var uniqueItemInstanceIDs = new List<string>();
            var itemCounts = new List<int>();

            for (int i = 0; i < itemInstanceIDs.Length; i++)
            {
                int index = uniqueItemInstanceIDs.IndexOf(itemInstanceIDs[i]);
                if (index >= 0)
                {
                    itemCounts[index]++;
                }
                else
                {
                    uniqueItemInstanceIDs.Add(itemInstanceIDs[i]);
                    itemCounts.Add(1);
                }
            }

            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "consumeForgingIngredients",
                FunctionParameter = new{
                    itemInstanceIDs = uniqueItemInstanceIDs.ToArray(),
                    itemCounts = itemCounts.ToArray(),
                },
                GeneratePlayStreamEvent = true,
                RevisionSelection = cloudScriptRevision
            };

            Client.ExecuteCloudScript(request, onIngredientsConsumed, onConsumeIngredientsFailed);
        }

        private void onConsumeIngredientsFailed(PlayFabError error)
        {
        }

        private void onIngredientsConsumed(ExecuteCloudScriptResult obj)
        {
        }
    }
}
