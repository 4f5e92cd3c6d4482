// How the daily rewards view's list entry holds its texts, as Unity's prefab file would: the day
// text's token, and a text in the claimed and come-back-tomorrow badges.
using Localization;
using TMPro;
using UI.Dailies;
using UnityEngine;
using static Host.Prefab;

namespace Host
{
	public static class DailiesPrefabs
	{
		public static void Declare()
		{
			Engine.Shapes[typeof(RewardListElemView)] = c =>
			{
				Get<LocalizedTextBase>(c, "dayLocalizedText").Token = "dailiesuiview.rewardlistelemview.day";
				Text(Get<GameObject>(c, "claimedTextContainer"), "ClaimedText", "dailiesuiview.rewardlistelemview.claimed");
				Text(Get<GameObject>(c, "comeBackTomorrowContainer"), "ComeBackTomorrowText", "dailiesuiview.rewardlistelemview.comebacktomorrow");
			};
		}

		private static void Text(GameObject parent, string name, string token)
		{
			Under<TextMeshProUGUI>(parent.transform, name).gameObject.AddComponent<TMProLocalizedText>().Token = token;
		}
	}
}
