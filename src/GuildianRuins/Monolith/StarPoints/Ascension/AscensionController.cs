/*
 * Shows a guildian's ascension progress. It fills the view's ability text from the guildian's last
 * ability, then loads five ascension state sprites in a coroutine, one per frame. UpdateView does
 * nothing until loading finishes. After that it sets the bar from the upgrade count and swaps
 * state sprites only when the ascension state changes. A sound plays for rises that did not come
 * from setup.
 */
using System.Collections;
using Inventory.Guildians;
using Localization;
using CoRoutine;
using DIFramework;
using UnityEngine;
using Sounds;

namespace GuildianRuins.Monolith.StarPoints.Ascension
{
	public class AscensionController
	{
		private AscensionView					ascensionView;
		private GuildianItemModel				guildianItemModel;
		private Sprite[]						ascensionStateSprites;
		private LocalizationController			localizationController;
		private CoRoutineRunner					coRoutineRunner;

		/// <summary>
		/// The ability type name doubles as the TextMeshPro sprite name drawn after the ability
		/// name.
		/// </summary>
		private string ABILITY_GLYPH_FORMATTED_STRING	= "{0} <sprite name={1}>:";

		/// <summary>
		/// -1 means nothing is shown yet, so the first UpdateView after loading always applies
		/// sprites and treats the change as an upgrade.
		/// </summary>
		private int								visibleAscensionState	= -1;
		private bool							spriteBuildingCompleted;


		public AscensionController(AscensionView ascensionView, GuildianItemModel guildianItemModel)
		{
			this.ascensionView			= ascensionView;
			this.guildianItemModel		= guildianItemModel;

			localizationController		= AppContext.Container.GetRegisteredInstance<LocalizationController>();
			coRoutineRunner				= AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();

			setupAbilityText();
			coRoutineRunner.StartCoroutine(buildSprites());
		}


		private void setupAbilityText()
		{
			// Uses the last entry of GuildianAbilities as the ability shown for ascension.
			var guildianAbilityType				= guildianItemModel.GuildianAbilities[guildianItemModel.GuildianAbilities.Length - 1].GuildianAbilityType;
			var guildianAbilityNameText			= localizationController.GetTranslationForToken("global.guildianability.name." + guildianAbilityType.ToString());
			var guildianAbilityNameTextGlyph	= string.Format(ABILITY_GLYPH_FORMATTED_STRING, guildianAbilityNameText, guildianAbilityType.ToString());
			var guildianAbilityDescriptionText	= localizationController.GetTranslationForToken("global.guildianability.description." + guildianAbilityType.ToString());

			ascensionView.SetAbilityText(guildianAbilityNameTextGlyph, guildianAbilityDescriptionText);
		}

		private IEnumerator buildSprites()
		{
			ascensionStateSprites				= new Sprite[5];

			// Loads ascstate0 through ascstate4, yielding after each. A missing sprite throws
			// inside the coroutine, so spriteBuildingCompleted never becomes true and UpdateView
			// stays inert.
			for (int a = 0; a <= 4; a++)
			{
				var path						= "Guildians/" + guildianItemModel.GuildianType.ToString() + "/ascstate" + a;
				var sprite						= Resources.Load<Sprite>(path);

				if (sprite == null)
					throw new System.Exception("Couldn't load Ascension state sprite at path: " + path);

				ascensionStateSprites[a]		= sprite;
				yield return null;
			}

			spriteBuildingCompleted				= true;
			UpdateView(true);
		}


		public void UpdateView(bool isSetup)
		{
			if (!spriteBuildingCompleted)
				return;
			
			// Worked: 7 upgrades gives 7 % 5 = 2, so the bar shows 0.4; 10 upgrades wraps to 0.
			var	progress	= (float)(guildianItemModel.StarPointsModel.GetTotalNumUpgrades() % 5) / 5.0f;
			ascensionView.SetNormalizedProgress(progress);

			var zeroBasedAscensionState		= guildianItemModel.StarPointsModel.GetZeroBasedAscensionState();
			
			if (visibleAscensionState == zeroBasedAscensionState)
				return;

			var upgraded					= zeroBasedAscensionState > visibleAscensionState;
			visibleAscensionState			= zeroBasedAscensionState;

			// State 4 is maxed and has no next sprite. Lower states show the current and next
			// sprites; for example, state 2 shows sprites 2 and 3.
			if (visibleAscensionState == 4)
			{
				ascensionView.SetMaxedStateSprite(ascensionStateSprites[visibleAscensionState], upgraded);

				if (upgraded && !isSetup)
					SoundController.PlaySoundClip("Ascension Major Ascend");
			}
			else
			{
				ascensionView.SetStateSprites(ascensionStateSprites[visibleAscensionState], ascensionStateSprites[visibleAscensionState + 1], upgraded);

				if (upgraded && !isSetup)
					SoundController.PlaySoundClip("Ascension Minor Ascend");

			}
		}
	}
}
