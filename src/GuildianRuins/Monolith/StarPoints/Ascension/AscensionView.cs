/*
 * Shows the ascension state sprites, the progress bar and the ascended ability text. When a state
 * change is an upgrade and the view is enabled, a coroutine fills the bar, waits briefly, bursts
 * particles, swaps the sprites and resets a still-full bar to empty. Otherwise the sprites swap at
 * once. The maxed state hides the bar and the next-state image and shows the ability text in
 * white; lower states show it in translucent black.
 */
using System.Collections;
using Sounds;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GuildianRuins.Monolith.StarPoints.Ascension
{
	public class AscensionView : MonoBehaviour
	{
		private const float	UPGRADE_BAR_RESET_DELAY			= 0.2f;


		private static readonly Color	HIDDEN_IMAGE_COLOR		= Color.black;
		private static readonly Color	VISIBLE_TEXT_COLOR		= Color.white;
		private static readonly Color	HIDDEN_TEXT_COLOR		= new Color(0.0f, 0.0f, 0.0f, 0.4f);

		[SerializeField] private Image					currentStateImage;
		[SerializeField] private Image					nextStateImage;
		[SerializeField] private AscensionProgressBarView	ascensionProgressBarView;
		[SerializeField] private ParticleSystem			upgradeParticleSystem;
		[SerializeField] private TextMeshProUGUI		ascendedAbilityNameText;
		[SerializeField] private TextMeshProUGUI		ascendedAbilityDescriptionText;

		/// <summary>
		/// Tracked through OnEnable and OnDisable because a coroutine cannot start on an inactive
		/// object. A disabled view gets an immediate sprite swap instead.
		/// </summary>
		private bool									viewEnabled;


		private void Awake()
		{
			upgradeParticleSystem.Stop();
			upgradeParticleSystem.Clear();
		}

		private void OnEnable()
		{
			viewEnabled	= true;
		}

		private void OnDisable()
		{
			viewEnabled	= false;
		}

		public void SetAbilityText(string abilityNameText, string abilityDescriptionText)
		{
			ascendedAbilityNameText.text			= abilityNameText;
			ascendedAbilityDescriptionText.text		= abilityDescriptionText;
		}

		public void SetStateSprites(Sprite currentStateSprite, Sprite nextStateSprite, bool upgraded)
		{
			if (upgraded && viewEnabled)
				StartCoroutine(playUpgradeAnimation(currentStateSprite, nextStateSprite, false));
			else
				updateStateSpritesAndVisibility(currentStateSprite, nextStateSprite, false);
		}

		public void SetMaxedStateSprite(Sprite maxedStateSprite, bool upgraded)
		{
			if (upgraded && viewEnabled)
				StartCoroutine(playUpgradeAnimation(maxedStateSprite, null, true));
			else
				updateStateSpritesAndVisibility(maxedStateSprite, null, true);
		}


		private IEnumerator playUpgradeAnimation(Sprite currentStateSprite, Sprite nextStateSprite, bool maxed)
		{
			SetNormalizedProgress(1.0f);

			yield return new WaitForSeconds(UPGRADE_BAR_RESET_DELAY);
			
			upgradeParticleSystem.Stop();
			upgradeParticleSystem.Clear();
			upgradeParticleSystem.Play();

			updateStateSpritesAndVisibility(currentStateSprite, nextStateSprite, maxed);

			// Resets only if the bar is still exactly full, so a progress value set during the
			// delay is kept.
			if (ascensionProgressBarView.NormalizedProgress == 1.0f)
				SetNormalizedProgress(0.0f);
		}

		private void updateStateSpritesAndVisibility(Sprite currentStateSprite, Sprite nextStateSprite, bool maxed)
		{
			ascensionProgressBarView.gameObject.SetActive(!maxed);
			nextStateImage.gameObject.SetActive(!maxed);

			currentStateImage.overrideSprite				= currentStateSprite;
			nextStateImage.overrideSprite					= nextStateSprite;
			// The next state's sprite is always drawn tinted black.
			nextStateImage.color							= HIDDEN_IMAGE_COLOR;

			var textColor									= maxed ? VISIBLE_TEXT_COLOR : HIDDEN_TEXT_COLOR;
			ascendedAbilityNameText.color					= textColor;
			ascendedAbilityDescriptionText.color			= textColor;

		}


		public void SetNormalizedProgress(float normalizedProgress)
		{
			// Clamps to 0..1 before passing the value to the bar.
			if (normalizedProgress > 1.0f)
				normalizedProgress	= 1.0f;
			if (normalizedProgress < 0.0f)
				normalizedProgress	= 0.0f;

			ascensionProgressBarView.SetNormalizedProgress(normalizedProgress);
		}
	}
}
