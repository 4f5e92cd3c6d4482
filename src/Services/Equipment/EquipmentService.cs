/*
 * Places a card into a slot item instance, or clears it, through the same cloud script function,
 * and raises a success or failure event for each operation. No revision option is set on these
 * requests.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using Client = PlayFab.PlayFabClientAPI;
using Net.Connection;
namespace Services.Equipment
{
    public class EquipmentService
    {
        public event Action CardEquippedToSlot;
        public event Action CardEquipToSlotFailed;
        public event Action CardRemovedFromSlot;
        public event Action CardRemoveFromSlotFailed;

        PlayFabConnection connection;

        public EquipmentService(PlayFabConnection connection)
        {
            this.connection = connection;
        }

        public void EquipCardToSlot(string slotInstanceID, string cardID)
        {
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "equipCardToSlot",
                FunctionParameter = new {
                    slotInstanceID = slotInstanceID,
                    cardInstanceID = cardID,
                },
                GeneratePlayStreamEvent = true,
            };

            Client.ExecuteCloudScript(request, onCardEquippedToSlot, onCardEquipToSlotFailed);
        }

        private void onCardEquippedToSlot(ExecuteCloudScriptResult result)
        {
            // A cloud script call can reach the success callback even when the script itself
            // raised an error, which is reported in result.Error, so that case is routed to the
            // failure event.
            if (result.Error != null)
            {
                onCardEquipToSlotFailed(null);
                return;
            }
            if (CardEquippedToSlot != null)
            {
                CardEquippedToSlot();
            }
        }

        private void onCardEquipToSlotFailed(PlayFabError obj)
        {
            if (CardEquipToSlotFailed != null)
            {
                CardEquipToSlotFailed();
            }
        }

        /// <summary>
        /// Removal calls the same equip function and passes the caller's empty card id as the card
        /// instance to place in the slot.
        /// </summary>
        public void RemoveCardFromSlot(string slotInstanceID, string emptyCardID)
        {
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "equipCardToSlot",
                FunctionParameter = new
                {
                    slotInstanceID = slotInstanceID,
                    cardInstanceID = emptyCardID,
                },
                GeneratePlayStreamEvent = true
            };

            Client.ExecuteCloudScript(request, onCardRemovedFromSlot, onCardRemoveFailed);
        }

        private void onCardRemovedFromSlot(ExecuteCloudScriptResult obj)
        {
            // This is the same script-error check as on the equip path, so a script error during
            // removal raises the removal failure event.
            if (obj.Error != null)
            {
                onCardRemoveFailed(null);
                return;
            }
            if (CardRemovedFromSlot != null)
            {
                CardRemovedFromSlot();
            }
        }

        private void onCardRemoveFailed(PlayFabError obj)
        {
            if (CardRemoveFromSlotFailed != null)
            {
                CardRemoveFromSlotFailed();
            }
        }
    }
}
