/*
 * A single zone marker on the world map. It forwards its button click as Selected, passing itself,
 * and fades a highlight image in and out with DOTween. It also toggles a title banner and a lock
 * icon, and replays its child particle systems for prestige. The highlight alpha set in the
 * inspector is captured in Awake and used as the fade-in target.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WorldMap.ZoneDetails
{
	public class ZoneListElemView : MonoBehaviour
	{
		private const float ALPHA_FADE_TIME = 0.4f;

		public event Action<ZoneListElemView> Selected;
		[HideInInspector] public int ZoneIndex;
		[SerializeField] private TextMeshProUGUI zoneNameText;
		[SerializeField] private Image titleBGImage;
		[SerializeField] private Button button;
		[SerializeField] private Image highlightImage;
		[SerializeField] private GameObject prestigeParticlesRoot;
		[SerializeField] private Image lockImage;

		private float highlightAlpha;
		private bool isHighlighted;
		private ParticleSystem[] prestigeParticles;

		private bool locked;

		private void Awake()
		{
			button.onClick.AddListener(() =>
			{
				if (Selected != null)
					Selected(this);
			});

			highlightImage.gameObject.SetActive(false);
			// The inspector alpha is saved before any tween changes it, so every fade-in returns
			// to that same value.
			highlightAlpha = highlightImage.color.a;

			prestigeParticles = prestigeParticlesRoot.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < prestigeParticles.Length; i++)
				prestigeParticles[i].Stop();
		}

		private void OnDestroy()
		{
			button.onClick.RemoveAllListeners();
		}

		public void SetData(string nameText, int zoneIndex)
		{
			zoneNameText.text = nameText;
			ZoneIndex = zoneIndex;
		}

		public void SetBannerEnabled(bool enabled)
		{
			// A locked marker never shows its banner, even when enabled is true.
			titleBGImage.gameObject.SetActive(enabled && !locked);
		}

		public void SetHighlighted(bool highlighted)
		{
			// A repeated call with the same state does nothing, so a running fade is not
			// restarted.
			if (highlighted == isHighlighted)
				return;
			isHighlighted = highlighted;
			// Kills any fade still running, so its OnComplete cannot deactivate the image after a
			// new fade-in has started.
			highlightImage.DOKill();

			float toAlpha = highlighted ? highlightAlpha : 0f;

			// A fade-in starts from alpha 0 with the object active, while a fade-out starts from
			// the current alpha.
			if (highlighted)
			{
				highlightImage.gameObject.SetActive(true);
				Color tempColor = highlightImage.color;
				tempColor.a = 0f;
				highlightImage.color = tempColor;
			}
			
			var tween = highlightImage.DOFade(toAlpha, ALPHA_FADE_TIME).OnComplete(() =>
			{
				if (!highlighted)
					highlightImage.gameObject.SetActive(false);
			});

			// A fade-in waits 0.2 s before it starts, and a fade-out starts at once; both last 0.4
			// s.
			if (highlighted)
				tween.SetDelay(0.2f);
		}

		public void PlayPrestigeParticles()
		{
			for (int i = 0; i < prestigeParticles.Length; i++)
			{
				//In case they're already playing
				prestigeParticles[i].Stop();
				prestigeParticles[i].Play();
			}
		}

		public void SetLocked(bool locked)
		{
			this.locked = locked;
			lockImage.gameObject.SetActive(locked);

			// Unlocking shows the banner even if SetBannerEnabled(false) was called earlier.
			titleBGImage.gameObject.SetActive(!locked);
		}
	}
}
