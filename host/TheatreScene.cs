// The Theatre scene, as Unity's scene holds it: the additive root and one TheatreSceneView, whose
// messages hold their texts and buttons and whose fixed texts carry their localization tokens;
// the stand-in fills the rest of the view's serialized fields.
using AppSceneManagement;
using Localization;
using Theatre;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;
using static Host.Prefab;

namespace Host
{
	/// <summary>
	/// Builds the scene's objects directly; the Text helper puts each localized text on its own
	/// child object of the parent it is given.
	/// </summary>
	internal static class TheatreScene
	{
		public static void Build()
		{
			New<AdditiveAppSceneRoot>("AdditiveAppSceneRoot");
			TheatreSceneView view = New<TheatreSceneView>("TheatreSceneView");
			// The field takes the TextMeshProUGUI that sits on the same object as the localized
			// text.
			view.NoAdsAvailableText = Text(view, "NoAdsAvailableText", "theatre.noadsavailable").GetComponent<TMPro.TextMeshProUGUI>();
			foreach (string field in new[] { "titleText", "fetchingContentText", "contentUnavailableText", "buffActivatedText" })
			{
				// The token is derived from the field name: "fetchingContentText" gives
				// "theatre.fetchingcontenttext".
				Set(view, field, Text(view, field, "theatre." + field.ToLowerInvariant()).GetComponent<TMPro.TextMeshProUGUI>());
			}
			// This field takes the localized text component itself, not its TextMeshProUGUI.
			Set(view, "gemCostResetText", Text(view, "gemCostResetText", "theatre.gemcostreset"));

			// The message object carries its own text, and its buttons are made as its children,
			// so hiding it hides them too.
			Component notEnoughGems = Text(view, "notEnoughGemsMessage", "theatre.notenoughgems");
			Set(view, "notEnoughGemsMessage", notEnoughGems.gameObject);
			Set(view, "closeNotEnoughGemsMessageButton", Under<Button>(notEnoughGems, "closeNotEnoughGemsMessageButton"));
			Component confirm = Text(view, "confirmGemPurchaseMessage", "theatre.confirmgempurchase");
			Set(view, "confirmGemPurchaseMessage", confirm.gameObject);
			Set(view, "cancelGemPurchaseButton", Under<Button>(confirm, "cancelGemPurchaseButton"));
			Set(view, "confirmGemPurchaseButton", Under<Button>(confirm, "confirmGemPurchaseButton"));

			// The countdown's object and its field share the name "nextRewardCountDownView".
			NextRewardCountdownView countdown = Under<NextRewardCountdownView>(view, "nextRewardCountDownView");
			Set(view, "nextRewardCountDownView", countdown);
			Set(countdown, "nextShowingLocalizedText", Text(countdown, "nextShowingLocalizedText", "theatre.nextshowing"));
		}

		private static TMProLocalizedText Text(Component parent, string name, string token)
		{
			// The TextMeshProUGUI is added first, and the localized text goes on that same object.
			TMProLocalizedText text = Under<TMPro.TextMeshProUGUI>(parent, name).gameObject.AddComponent<TMProLocalizedText>();
			text.Token = token;
			return text;
		}
	}
}
