/*
 * While the pointer is held on the Button, Update calls its onClick first after HoldDelaySec and
 * then every ClickIntervalSec, until release or until the button is no longer interactable or
 * active. Separately, OnPointerUp counts releases that each come within MessageClicksTimeSec of
 * the one before. When MessageClicks of them build up, a child image is shown for
 * MessageVisibleDelaySec. All timing uses Time.unscaledTime, so time scale has no effect, and
 * OnDisable resets the state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ButtonClickRepeat
{
	[RequireComponent(typeof(Button))]
	public class ButtonClickRepeater : MonoBehaviour
		, IPointerUpHandler
		, IPointerDownHandler
	{
		public float MessageWidth = 400f;
		public float MessageHeight = 90f;
		public float MessageLocalYOffset = 90f;
		public Sprite MessageSprite;
		public int MessageClicks = 8;
		public float ClickIntervalSec = 0.13f;
		public float MessageClicksTimeSec = 1f;
		public float HoldDelaySec = 1f;
		public float MessageVisibleDelaySec = 2f;

		private Button button;
		private int clicks;
		private bool holding;
		private float lastClickTime;
		private bool showingMessage;
		private float nextClickInvokeTimeSec;
		private Image messageImage;

		void Awake()
		{
			button = GetComponent<Button>();
		}

		IEnumerator Start()
		{
			GameObject messageGO = new GameObject("ClickAndHoldMessage");
			RectTransform imageTrans = messageGO.AddComponent<RectTransform>();
			imageTrans.sizeDelta = new Vector2(MessageWidth, MessageHeight);
			messageImage = messageGO.AddComponent<Image>();
			messageImage.preserveAspect = true;
			messageImage.raycastTarget = false;
			messageGO.transform.SetParent(transform, false);
			messageGO.SetActive(false);
			messageImage.overrideSprite = MessageSprite;
			messageImage.gameObject.SetActive(false);
			// The Y offset is applied one frame after creation; only y is changed, and the
			// anchored x is kept.
			yield return null;
			Vector3 imagePos = messageImage.transform.GetComponent<RectTransform>().anchoredPosition;
			imagePos.y = MessageLocalYOffset;
			messageImage.transform.GetComponent<RectTransform>().anchoredPosition = imagePos;
		}

		void OnDisable()
		{
			showingMessage = false;
			holding = false;
			lastClickTime = 0;
			clicks = 0;
			if(messageImage != null)
			{
				messageImage.gameObject.SetActive(false);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			holding = false;

			float timeSinceLastClick = Time.unscaledTime - lastClickTime;
			// With the defaults, eight releases each within 1 second of the one before show the
			// message.
			if(timeSinceLastClick <= MessageClicksTimeSec)
			{
				clicks++;
			}
			else
			{
				clicks = 1;
			}
			lastClickTime = Time.unscaledTime;
			// The showingMessage check keeps a second hide coroutine from starting while the
			// message is visible, even though clicks keeps counting.
			if(clicks >= MessageClicks && !showingMessage)
			{
				showingMessage = true;
				messageImage.gameObject.SetActive(true);
				StartCoroutine(hideMessageAfterDelay());
			}
		}

		IEnumerator hideMessageAfterDelay()
		{
			yield return new WaitForSeconds(MessageVisibleDelaySec);
			if(showingMessage)
			{
				messageImage.gameObject.SetActive(false);
				showingMessage = false;
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			holding = true;
			// With the default HoldDelaySec of 1, the first repeat fires one second after the
			// press.
			nextClickInvokeTimeSec = Time.unscaledTime + HoldDelaySec;
		}

		void Update()
		{
			if(!holding)
			{
				return;
			}
			if(Time.unscaledTime >= nextClickInvokeTimeSec)
			{
				// The next repeat is timed from this frame rather than from the scheduled time, so
				// at low frame rates repeats can come more than ClickIntervalSec apart.
				nextClickInvokeTimeSec = Time.unscaledTime + ClickIntervalSec;
				invokeClick();
			}
		}
		void invokeClick()
		{
			// Repeating stops for the rest of the hold if the button is not interactable or its
			// own GameObject is inactive.
			if(button.interactable && button.gameObject.activeSelf)
			{
				button.onClick.Invoke();
			}
			else
			{
				holding = false;
			}
		}
	}
}
