/*
 * Holds the scrolling rows of the ingredient list. It clones a hidden template row for each item,
 * parents each clone under the container, and destroys the clones when the view is destroyed.
 * Hiding or showing the container toggles all rows at once without destroying them.
 */
using UnityEngine;

namespace Transmute 
{
	public class IngredientsListView : MonoBehaviour 
	{
		#region fields

		public IngredientsFilterView ingredientsFilterView;

		[SerializeField]
		private RectTransform ingredientListElemsContainer;
		[SerializeField]
		private IngredientListElemView ingredientListElemViewRef;
		#endregion fields

		#region functions

		private void Awake()
		{
			// The template stays inactive so it never shows as a row, and every clone starts
			// inactive with it.
			ingredientListElemViewRef.gameObject.SetActive(false);
		}

		public IngredientListElemView AddListElem(Inventory.ItemModel itemModel)
		{
			IngredientListElemView ingredientListElemView = Instantiate(ingredientListElemViewRef);
			// Activation comes first because it runs the clone's Awake, which fetches the Image
			// that SetData needs for the rarity colour.
			ingredientListElemView.gameObject.SetActive(true);
			ingredientListElemView.SetData(itemModel);
			ingredientListElemView.transform.SetParent(ingredientListElemsContainer, false);

			return ingredientListElemView;
		}

		public void HideListElements()
		{
			ingredientListElemsContainer.gameObject.SetActive(false);
		}

		public void ShowListElements()
		{
			ingredientListElemsContainer.gameObject.SetActive(true);
		}

		private void OnDestroy()
		{
			// Walks the children backwards so destroying one does not shift the rest, and skips
			// the template if it sits in the same container.
			for (int i = ingredientListElemsContainer.childCount - 1; i >= 0; --i)
			{
				if(ingredientListElemsContainer.GetChild(i) == ingredientListElemViewRef.transform)
				{
					continue;
				}

				Destroy(ingredientListElemsContainer.GetChild(i).gameObject);
			}
		}
		#endregion functions
	}
}
