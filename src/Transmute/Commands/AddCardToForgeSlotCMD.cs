/*
 * Spawns a card view for an ingredient's item on the additive scene layer. When the spawn callback
 * fires, it turns on the card's rim effect, hands the card to the forge view for that ingredient
 * and plays a card sound. Execute only starts the spawn; the rest happens in onItemSpawned.
 */
using Inventory;
using Inventory.BuffCards;
using Inventory.Commands;
using Player;
using Sounds;
using Theatre;
using UnityEngine;

namespace Transmute.Commands
{
	public class AddCardToForgeSlotCMD
	{
		private IngredientListElemView ingredientListElemView;
		private ForgeView forgeView;
	
		public AddCardToForgeSlotCMD(IngredientListElemView ingredientListElemView, ForgeView forgeView)
		{
			this.ingredientListElemView = ingredientListElemView;
			this.forgeView = forgeView;
		}
	
		public void Execute()
		{			
			new SpawnItemViewFromTypeCMD(ingredientListElemView.ItemModel, "AdditiveScene", onItemSpawned, null).Execute();
		}

		private void onItemSpawned(GameObject cardItemViewGameObject, ItemModel itemModel)
		{
			// The spawned object is expected to carry an ItemCardView, because the next lines use
			// it directly.
			ItemCardView itemCardView =  cardItemViewGameObject.GetComponent<ItemCardView>();
			itemCardView.SetRimEffectEnabled(true);
			forgeView.AddCardViewForIngredient(itemCardView, ingredientListElemView);
			SoundController.PlaySoundClip("Take Card From Deck");
		}
	}
}
