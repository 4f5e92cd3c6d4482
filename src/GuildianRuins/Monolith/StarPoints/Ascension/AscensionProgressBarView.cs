/*
 * Fills an image to a normalized progress and lights one star per fifth reached, finding the star
 * images on first use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GuildianRuins.Monolith.StarPoints.Ascension
{
	public class AscensionProgressBarView : MonoBehaviour
	{
		public float NormalizedProgress;

		[SerializeField] private Image		fillImage;
		[SerializeField] private Transform	progressStarsLayout;

		private Image[]						starImages;


		private void setupStarImages()
		{
			starImages							= progressStarsLayout.GetComponentsInChildren<Image>(true);
			for (int a = 0; a < starImages.Length; a++)
				starImages[a].enabled	= false;
		}

		public void SetNormalizedProgress(float normalizedProgress)
		{
			NormalizedProgress				= normalizedProgress;
			fillImage.fillAmount			= normalizedProgress;


			if (starImages == null)
				setupStarImages();

			// Four thresholds from 0.2 to 0.8; for example, 0.6 lights the first three stars, and
			// 1.0 lights all four. This needs at least four Image children under
			// progressStarsLayout.
			starImages[0].enabled			= normalizedProgress >= 0.2f;
			starImages[1].enabled			= normalizedProgress >= 0.4f;
			starImages[2].enabled			= normalizedProgress >= 0.6f;
			starImages[3].enabled			= normalizedProgress >= 0.8f;
		}
	}
}
