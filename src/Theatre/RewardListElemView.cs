/*
 * Shows one account buff reward as a clickable list entry: its sprite, name, duration and, when
 * there is one, a gem cost. A click raises Clicked with the entry itself, so one handler can serve
 * every entry. SetData fills the entry, and it can be called again on the same object.
 * SetInteractable and SetApplied switch the button and the selection particles.
 */
using Inventory.AccountBuffs;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Theatre
{
	public class RewardListElemView : MonoBehaviour
	{		
		[HideInInspector] public AccountBuffItemModel AccountBuffItemModel;
		
		public event Action<RewardListElemView> Clicked;
		
		[SerializeField] private Image itemImage;
		[SerializeField] private TextMeshProUGUI nameText;
		[SerializeField] private Button button;
		[SerializeField] private ParticleSystem SelectionParticleSystem;
		[SerializeField] private TextMeshProUGUI durationText;
		[SerializeField] private TextMeshProUGUI gemsCostText;
		[SerializeField] private GameObject gemsCostContainer;

		/// <summary>
		/// Sprite passed in through SetData. The view owns it and destroys it when a new one
		/// replaces it.
		/// </summary>
		private Sprite sprite;
		
		private void Awake()
		{
			button.onClick.AddListener(onButtonClicked);
			
			gemsCostText.gameObject.SetActive(false);
			gemsCostContainer.gameObject.SetActive(false);
		}

		private void onButtonClicked()
		{
			Clicked?.Invoke(this);
		}

		private void OnDestroy()
		{
			// Drops button and event listeners so no callback can reach this object after it is
			// destroyed.
			button.onClick.RemoveAllListeners();
			Clicked = null;
		}
		
		public void SetData(AccountBuffItemModel accountBuffItemModel, Sprite newSprite, int gemsCost)
		{
			AccountBuffItemModel = accountBuffItemModel;
			// Destroys the previously held sprite, because each sprite handed to SetData belongs
			// to this view.
			if(sprite != null) Destroy(sprite);
			sprite = newSprite;
			itemImage.sprite = newSprite;
			nameText.text = accountBuffItemModel.Name;

			TimeSpan time = TimeSpan.FromSeconds(accountBuffItemModel.BuffModel.BuffDurationSec);
			// The minutes part appears only when it is non-zero. For example, 150 s gives
			// "(2m:30s)" and 45 s gives "(45s)".
			string timerText = time.Minutes > 0 ? time.Minutes + "m:" : string.Empty;
			string timerTextMinutes = time.Seconds + "s";
			durationText.text = "("+timerText+ timerTextMinutes+")";

			// The gem cost UI is hidden in Awake and only shown here. A cost of zero or less
			// leaves it in whatever state it already has.
			if (gemsCost > 0)
			{
				gemsCostContainer.gameObject.SetActive(true);
				gemsCostText.gameObject.SetActive(true);
				gemsCostText.text = gemsCost.ToString();
			}
		}

		public Texture2D GetImageTexture()
		{
			// Returns null when no sprite has been set or the sprite has no texture.
			if (sprite == null || sprite.texture == null)
			{
				return null;
			}

			return sprite.texture;
		}

		public void SetInteractable(bool interactable)
		{
			button.interactable = interactable;
		}

		public void SetApplied(bool selected)
		{
			SelectionParticleSystem.gameObject.SetActive(selected);
		}
	}
}
