// The GuildianRuins scene's objects, as the scene file holds them: the additive root, the scene
// view with its camera and start point, the monolith list (a template and one radial slot per
// guildian type) and the nav (guildian list, star point purchase). The stand-in fills the rest
// of their serialized fields.
using System;
using AppSceneManagement;
using GuildianRuins;
using GuildianRuins.Monolith;
using GuildianRuins.Monolith.StarPoints;
using GuildianRuins.Monolith.StarPoints.Ascension;
using GuildianRuins.Monolith.Stats;
using GuildianRuins.Nav;
using Inventory.Guildians;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;
using static Host.Prefab;

namespace Host
{
	/// <summary>
	/// Builds one object tree, whose helpers return each template so the caller stores it in the
	/// owning view's field.
	/// </summary>
	public static class GuildianRuinsScene
	{
		/// <summary>
		/// Number of star images placed under the ascension progress bar.
		/// </summary>
		private const int PROGRESS_STARS = 4;

		public static void Build()
		{
			New<AdditiveAppSceneRoot>("AdditiveAppSceneRoot");
			var view = New<GuildianRuinsSceneView>("GuildianRuinsSceneView");
			view.MainCamera = Under<Camera>(view, "MainCamera");
			// A single start point, kept in a one-element array.
			Set(view, "cameraStartPoints", new[] { Under<Transform>(view, "CameraStartPoint") });
			view.MonolithListView = Under<MonolithListView>(view, "MonolithListView");
			// The monolith template is built first, then the radial layout it is copied into.
			Set(view.MonolithListView, "listElemViewRef", Monolith(view.MonolithListView));
			var slots = Under<RectTransform>(view.MonolithListView, "MonolithsRadialLayout");
			// Every value of GuildianType except All gets an empty slot named by its integer
			// value; a type with value 3 gets "Slot3".
			foreach (GuildianType type in Enum.GetValues(typeof(GuildianType)))
			{
				if (type != GuildianType.All) Under<RectTransform>(slots, "Slot" + (int)type);
			}
			// The container field is filled only after all its slot children exist.
			Set(view.MonolithListView, "monolithsRadialLayoutContainer", slots);
			view.NavView = Nav(view);
		}

		private static MonolithListElemView Monolith(Component parent)
		{
			// Made under a Component parent, so the object first gets a plain Transform.
			var monolith = Under<MonolithListElemView>(parent, "MonolithListElemView");
			// A UI object: the list parents each copy to its slot as a RectTransform.
			monolith.gameObject.AddComponent<RectTransform>();
			monolith.StatsListView = Under<StatsListView>(monolith, "StatsListView");
			// The used-points container is an Image with its count text as a child.
			var usedContainer = Under<Image>(monolith.StatsListView, "NumStarPointsUsed");
			Set(monolith.StatsListView, "numStarPointsUsedContainer", usedContainer);
			Set(monolith.StatsListView, "numStarPointsUsedText", Under<TextMeshProUGUI>(usedContainer, "NumStarPointsUsedText"));

			// Assignment chains store the view in the monolith's field and keep a local for the
			// children built below.
			var starPoints = monolith.MonolithStarPointsView = Under<MonolithStarPointsView>(monolith, "MonolithStarPointsView");
			starPoints.StarPointsCanvas = Under<Canvas>(starPoints, "StarPointsCanvas");
			var content = starPoints.ContentContainer = Under<RectTransform>(starPoints.StarPointsCanvas, "ContentContainer");
			// Title, stat list and both buttons hang from ContentContainer, not directly from the
			// canvas.
			Set(starPoints, "TitleLocalizedText", Text(content, "Title", "guildianruins.starpoints.title"));
			starPoints.StarStatListView = Under<StarStatListView>(content, "StarStatListView");
			// One row template, holding its two localized texts, is stored as the list's element
			// template.
			var row = Under<StarStatListElemView>(starPoints.StarStatListView, "StarStatRow");
			Set(row, "statGlyphAndUpgradesLocalizedText", Text(row, "Upgrades", "guildianruins.starpoints.upgrades"));
			Set(row, "nextCostLocalizedText", Text(row, "NextCost", "guildianruins.starpoints.nextcost"));
			Set(starPoints.StarStatListView, "starStatListElemViewRef", row);
			starPoints.CancelStarStatsButton = Under<Button>(content, "CancelStarStatsButton");
			starPoints.ApplyStarStatsButton = Under<Button>(content, "ApplyStarStatsButton");

			var ascension = starPoints.AscensionView = Under<AscensionView>(content, "AscensionView");
			// Four Star images (Star0 to Star3) go into the layout the progress bar is given.
			var bar = Under<AscensionProgressBarView>(ascension, "AscensionProgressBar");
			var stars = Under<RectTransform>(bar, "ProgressStars");
			for (int i = 0; i < PROGRESS_STARS; i++) Under<Image>(stars, "Star" + i);
			Set(bar, "progressStarsLayout", stars);
			Set(ascension, "ascensionProgressBarView", bar);
			return monolith;
		}

		/// <summary>
		/// The nav holds the guildian list and the star point purchase panel.
		/// </summary>
		private static NavView Nav(Component parent)
		{
			var nav = Under<NavView>(parent, "NavView");
			var list = nav.GuildianNavListView = Under<GuildianNavListView>(nav, "GuildianNavListView");
			var content = Under<RectTransform>(list, "Content");
			Set(list, "contentContainer", content);
			// The entry template lives inside Content, the same object stored as the list's
			// container.
			var entry = Under<GuildianNavListElemView>(content, "GuildianNavEntry");
			var starCount = Under<RectTransform>(entry, "NumStarPoints");
			// This field takes the container's GameObject, not its RectTransform.
			Set(entry, "numStarPointsContainer", starCount.gameObject);
			Set(entry, "numStarPointsUsedText", Under<TextMeshProUGUI>(starCount, "NumStarPointsUsedText"));
			Set(list, "navListElemViewRef", entry);
			Set(list, "starPointsRemainingLocalizedText", Text(list, "StarPointsRemaining", "guildianruins.nav.starpointsremaining"));

			var purchase = nav.StarPointsPurchaseView = Under<StarPointsPurchaseView>(nav, "StarPointsPurchaseView");
			Set(purchase, "showPurchaseButton", Under<Button>(purchase, "ShowPurchaseButton"));
			// Title, wallet text and both purchase and close buttons sit inside this container,
			// whose GameObject is stored as a field.
			var container = Under<RectTransform>(purchase, "PurchaseContainer");
			Set(purchase, "purchaseContainer", container.gameObject);
			Set(purchase, "titleLocalizedText", Text(container, "Title", "guildianruins.purchase.title"));
			Set(purchase, "goldInWalletLocalizedText", Text(container, "GoldInWallet", "guildianruins.purchase.goldinwallet"));
			purchase.PerformPurchaseButton = Under<Button>(container, "PerformPurchaseButton");
			// The cost text is a child of the purchase button.
			Set(purchase, "costButtonText", Under<TextMeshProUGUI>(purchase.PerformPurchaseButton, "Cost"));
			Set(purchase, "closePurchaseButton", Under<Button>(container, "ClosePurchaseButton"));
			return nav;
		}

		/// <summary>
		/// Puts a TMProLocalizedText on a new child object, sets its token and returns it so the
		/// caller can store it in a field.
		/// </summary>
		private static TMProLocalizedText Text(Component parent, string name, string token)
		{
			var text = Under<TMProLocalizedText>(parent, name);
			text.Token = token;
			return text;
		}
	}
}
