/*
 * Holds the image and text references for one ingredient row, which RecipeListElemView fills.
 */
namespace Transmute {
using Rarity;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class RecipeIngredientView : MonoBehaviour {
	public Image RarityImage;
	public TextMeshProUGUI IngredientDescriptionText;
}
}
