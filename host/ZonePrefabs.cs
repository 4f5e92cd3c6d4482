// How the prefabs shown while a zone is visible (the HUD, the zone, quest and city panels, chests)
// arrange their objects and which texts and icons they hold, as Unity's prefab files would; the stand-in
// fills the rest of their serialized fields.
using System;
using System.Linq;
using Inventory.Chests;
using Localization;
using TMPro;
using UI.City;
using UI.FirstTimeItem;
using UI.Hud;
using UI.Quests;
using UI.Zone;
using UnityEngine;
using UnityEngine.UI;
using World.Zones.Chests;
using World.Zones.Quests;
using static Host.Prefab;

namespace Host
{
	public static class ZonePrefabs
	{
		private const int QUEST_STAT_SLOTS = 5;

		public static void Declare()
		{
			Engine.Shapes[typeof(HudUIView)] = c =>
			{
				var hud = (HudUIView)c;
				// Each count text sits on its own badge, which the view hides when the count is zero.
				foreach (Component text in new Component[] { hud.ChestsWaitingText, hud.MapChestsWaitingText, hud.SkillPointsText })
				{
					Move(text, Holder(text.name + "Badge", text.transform.parent));
				}
				Move(hud.CloseNewsButton, hud.NewsPanel.transform);
				Move(hud.closeApologyContainerButton, hud.ApologyContainer.transform);
				hud.BuyMultipleButtonNumberText.Token = "hudview.buymultiple.number";
			};
			Engine.Shapes[typeof(ZoneUIView)] = c =>
			{
				var zone = (ZoneUIView)c;
				Move(zone.PrestigeDifficultyText, zone.PrestigeDifficultyContainer.transform);
				zone.GoldGenRateText.Token = "zoneuiview.goldgenrate";
				zone.XPGenRateText.Token = "zoneuiview.xpgenrate";
			};
			Engine.Shapes[typeof(QuestUIView)] = c =>
			{
				var quest = (QuestUIView)c;
				// Icons in enum order: by quest type from Battle on, by quest parameter from Attack on.
				quest.QuestTypeToIcon = Enum.GetValues(typeof(QuestType)).Cast<QuestType>().Where(t => t != QuestType.All)
					.Select(t => new QuestTypeToSpritePair { QuestType = t, QuestTypeIcon = Icon("questtype_" + t) }).ToArray();
				quest.QuestParametertoSpritePair = Enum.GetValues(typeof(QuestParameter)).Cast<QuestParameter>().Where(p => p != QuestParameter.None)
					.Select(p => new QuestParameterToSpritePair { QuestParameter = p, QuestParametersIcon = Icon("questparameter_" + p) }).ToArray();
			};
			// The first-time item view's bonus items sit in a row of their own, which the view hides and scales in.
			Engine.Shapes[typeof(FirstTimeItemUIView)] = c =>
			{
				var firstTimeItem = (FirstTimeItemUIView)c;
				Move(firstTimeItem.AdditionalItemViewRef, Holder("AdditionalItems", firstTimeItem.transform));
			};
			// A chest is a model; the one thrown onto a zone ("Chests/chestN_zone") also animates there.
			Engine.Companions[typeof(ChestView)] = new[] { typeof(MeshFilter) };
			Engine.Shapes[typeof(ChestView)] = c =>
			{
				if (c.name.EndsWith("_zone")) c.gameObject.AddComponent<ChestZoneViewAnimation>();
			};
			Engine.Shapes[typeof(QuestUIUpgradeView)] = c =>
			{
				var upgrade = (QuestUIUpgradeView)c;
				Get<TMProLocalizedText>(c, "levelRange").Token = "questuiview.upgrade.levelrange";
				// A special quest's level slider, its label and confirm button show together.
				Transform slider = Get<GameObject>(c, "questSpecialSliderGameObject").transform;
				foreach (Component part in new Component[] { upgrade.QuestSpecialSlider, upgrade.QuestSpecialText, upgrade.QuestSpecialConfirmButton }) Move(part, slider);
				// The stat rows (copies of the reference row) sit in the stats area, which a special quest hides.
				Move(Get<UpgradeQuestRowView>(c, "upgradeQuestRowReference"), Get<GameObject>(c, "questStatsAreaGameObject").transform);
			};
			Engine.Shapes[typeof(GuildhallUIUpgradeView)] = c =>
			{
				var upgrade = (GuildhallUIUpgradeView)c;
				// Each gilding popup holds its own buttons.
				Move(upgrade.ConfirmPurchaseGildingButton, upgrade.ConfirmPopupContainer.transform);
				Move(Get<Button>(c, "CloseConfirmPopupButton"), upgrade.ConfirmPopupContainer.transform);
				Move(upgrade.GoToStoreButton, upgrade.GoToStorePopupContainer.transform);
				Move(Get<Button>(c, "CloseStorePopupButton"), upgrade.GoToStorePopupContainer.transform);
				// The unlock button and the capacity toggle carry their labels.
				var unlockText = Get<LocalizedTextBase>(c, "unlockGildingLocalizedText");
				unlockText.Token = "cityuiview.guildhalluiupgradeview.unlockgilding";
				Move(unlockText, upgrade.UnlockGildingBonusesButton.transform);
				var capacityText = Get<LocalizedTextBase>(c, "gildMaxCapacityLocalizedText");
				capacityText.Token = "cityuiview.guildhalluiupgradeview.gildmaxcapacity";
				Move(capacityText, upgrade.GildMaxCapacityToggle.transform);
			};
			Engine.Shapes[typeof(QuestUILockedView)] = c =>
			{
				// One entry for each prerequisite that a locked node can list.
				((QuestUILockedView)c).unlockQuestViews = Enumerable.Range(0, 3).Select(i => Under<UnlockQuestView>(c.transform, "UnlockQuest" + i)).ToArray();
			};
			Engine.Shapes[typeof(QuestUIPurchaseView)] = c =>
			{
				// The base select button is itself the button that buys its quest.
				var button = Get<SelectQuestButton>(c, "selectQuestButtonBase");
				button.selectQuestButton = button.GetComponent<Button>();
			};
			Engine.Shapes[typeof(SelectQuestButton)] = c =>
			{
				// Each stat slot holds an icon and a value; the button hides the slots it does not use.
				Transform[] slots = Enumerable.Range(0, QUEST_STAT_SLOTS).Select(i => Holder("Stat" + i, c.transform)).ToArray();
				Set(c, "questParameterIcons", slots.Select(s => Under<Image>(s, "Icon")).ToArray());
				Set(c, "questParameterValues", slots.Select(s => Under<TextMeshProUGUI>(s, "Value")).ToArray());
			};
		}

		private static Sprite Icon(string name)
		{
			return Resources.Load<Sprite>("UI/Icons/" + name);
		}
	}
}
