/*
 * Saves or resets gilding data for a zone key item instance through two cloud script calls, each
 * sent with the stored revision option and with PlayStream events enabled. A call counts as
 * successful only when its cloud script result parses to a non-null value, and then the saved or
 * reset event is raised. Failures raise no event.
 */
using System;
using Net.Connection;
using PlayFab;
using PlayFab.ClientModels;
using Client = PlayFab.PlayFabClientAPI;

namespace Net.Services.Inventory
{
    public class GildingService
    {
        public event Action GildingDataSaved;
        public event Action GildingDataReset;

        PlayFabConnection connection;
        CloudScriptRevisionOption cloudScriptRevision;

        public GildingService(PlayFabConnection connection, 
            CloudScriptRevisionOption cloudScriptRevision)
        {
            this.connection = connection;
            this.cloudScriptRevision = cloudScriptRevision;
        }

        /// <summary>
        /// The raw gilding text and the gem cost are passed through unchanged; this class neither
        /// checks nor computes them.
        /// </summary>
        public void UpdateGildingData(string zoneKeyItemInstanceID, string rawGildingData, int gemCost)
        {
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "updateGildingData",
                FunctionParameter = new {
                    zoneKeyItemInstanceID = zoneKeyItemInstanceID,
                    rawGildingData = rawGildingData,
                    gemCost = gemCost,
                },
                GeneratePlayStreamEvent = true,
                RevisionSelection = cloudScriptRevision
            };

            Client.ExecuteCloudScript(request, onGildingDataUpdated, onGildingDataUpdateFailed);
        }

        void onGildingDataUpdateFailed(PlayFabError error)
        {
        }

        void onGildingDataUpdated(ExecuteCloudScriptResult result)
        {
            var jsonResult = InventoryNetUtils.ParseCloudScriptResult(result);
            // A transport-level success with no parsable result is treated as a failure, so the
            // saved event is raised only when the script returned a value.
            if (jsonResult == null)
            {
                onGildingDataUpdateFailed(null);
                return;
            }

            if (GildingDataSaved != null)
            {
                GildingDataSaved();
            }
        }

        /// <summary>
        /// Only the zone key item instance id is sent, and the reset succeeds under the same
        /// non-null result rule as the update.
        /// </summary>
        public void ResetGildingData(string zoneKeyItemInstanceID)
        {
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "resetGildingData",
                FunctionParameter = new {
                    zoneKeyItemInstanceID = zoneKeyItemInstanceID,
                },
                GeneratePlayStreamEvent = true,
                RevisionSelection = cloudScriptRevision
            };

            Client.ExecuteCloudScript(request, onResetGildingDataUpdated, onResetGildingDataUpdateFailed);
        }

        void onResetGildingDataUpdateFailed(PlayFabError error)
        {

        }

        void onResetGildingDataUpdated(ExecuteCloudScriptResult result)
        {
            var jsonResult = InventoryNetUtils.ParseCloudScriptResult(result);
            if (jsonResult == null)
            {
                onResetGildingDataUpdateFailed(null);
                return;
            }

            if (GildingDataReset != null)
            {
                GildingDataReset();
            }
        }
    }
}
