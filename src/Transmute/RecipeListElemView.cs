/*
 * Fills one recipe row. It sets the background sprite and name and writes the first ingredient
 * into the existing ingredient row. For each further array slot, it clones that row under the same
 * parent.
 */
namespace Transmute {
using Rarity;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class RecipeListElemView : MonoBehaviour {
	[SerializeField]
	private Image RarityBGImage;
	
	[SerializeField]
	private TextMeshProUGUI RecipeNameText;
	
	[SerializeField]
	private RecipeIngredientView RecipeIngredientViewRef;

	public void SetData(Sprite bgRaritySprite, string recipeName, Sprite[] reagentSprites, string[] reagentNames) {
		this.RarityBGImage.overrideSprite = bgRaritySprite;
		this.RecipeNameText.text = recipeName;
		this.RecipeIngredientViewRef.RarityImage.overrideSprite = reagentSprites[0];
		this.RecipeIngredientViewRef.IngredientDescriptionText.text = reagentNames[0];

		// The arrays are read in parallel, so reagentNames must be at least as long as
		// reagentSprites. Calling SetData again adds more rows rather than replacing earlier
		// clones.
		if (reagentSprites.Length > 1) {
			for (int i = 1; i < reagentSprites.Length; ++i) {
				RecipeIngredientView recipieIngredientView = Instantiate<RecipeIngredientView>(this.RecipeIngredientViewRef);
				recipieIngredientView.transform.SetParent(this.RecipeIngredientViewRef.transform.parent, false);
				recipieIngredientView.RarityImage.overrideSprite = reagentSprites[i];
				recipieIngredientView.IngredientDescriptionText.text = reagentNames[i];
			}
		}
	}
}
}
