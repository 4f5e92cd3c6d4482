/*
 * Drives the small data panel that floats over a quest node: its index, type, level, gold and XP
 * multipliers, progress or recharge bar, and the boss countdown, mostly drawn through the
 * QuestDataMeshView on the same object. A static switch turns the panel background on or off for
 * every instance at once. It sets a global shader float and raises a static event that each
 * enabled view subscribes to. Each setter that can change what text should show calls
 * SetTextActive again, so the stored flags and the visible labels stay in step.
 */
using DIFramework;
using System;
using TMPro;
using UnityEngine;
using Utils;

namespace World.Zones.Quests
{
	[RequireComponent(typeof(QuestDataMeshView))]
	public class QuestNodeDataView : MonoBehaviour
	{
		#region Static Stuff

		public const string PREFAB_PATH = "Quests/prefabs/QuestNodeDataView/QuestNodeDataView";
		public const string SHADER_PANEL_BG_BOOL_PROP = "_DrawQuestDataPanelBG";
		/// <summary>
		/// The first Awake pushes the global shader value once, so the shader matches
		/// isPanelBGVisible even if SetQuestDataPanelBGActive has not been called yet.
		/// </summary>
		private static bool shaderInitialized = false;
		private static bool isPanelBGVisible = true;
		/// <summary>
		/// Views subscribe in OnEnable and unsubscribe in OnDisable, so a static toggle reaches
		/// only views that are currently enabled.
		/// </summary>
		private static event Action<bool> updateTextVisibility;

		public static void SetQuestDataPanelBGActive(bool active)
		{
			isPanelBGVisible = active;
			setShaderPanelVisibility(active);
			if (updateTextVisibility != null)
			{
				updateTextVisibility.Invoke(active);
			}
		}

		private static void setShaderPanelVisibility(bool active)
		{
			Shader.SetGlobalFloat(SHADER_PANEL_BG_BOOL_PROP, active ? 1f : 0f);
		}

		#endregion Static Stuff
		private QuestDataMeshView questDataMeshView;
		public QuestDataMeshView QuestDataMeshView
		{
			get
			{
				if (questDataMeshView == null)
				{
					questDataMeshView = GetComponent<QuestDataMeshView>();
				}

				return questDataMeshView;
			}
		}


		[SerializeField] private TextMeshPro statTextMiddle;
		[SerializeField] private TextMeshPro statTextRight;
		[SerializeField] private TextMeshPro goldCardMultiplier;
		[SerializeField] private TextMeshPro xpCardMultiplier;
		[SerializeField] private TextMeshPro countdownTimer;
		[SerializeField] private bool levelTextInCenter;
		private QuestType questType;
		private TextMeshPro questIndex;
		private TextMeshPro questLevel;
		private bool goldMultiplierVisible;
		private bool xpMultiplierVisible;
		private bool isTextActive;

		#region MonoBehaviour

		private void Awake()
		{
			if (shaderInitialized == false)
			{
				setShaderPanelVisibility(isPanelBGVisible);
				shaderInitialized = true;
			}

			// The two serialized stat labels swap roles: with levelTextInCenter the middle label
			// shows the level and the right label shows the index.
			if (levelTextInCenter)
			{
				questLevel = statTextMiddle;
				questIndex = statTextRight;
			}
			else
			{
				questLevel = statTextRight;
				questIndex = statTextMiddle;
			}
		}

		private void OnEnable()
		{
			updateTextVisibility += SetTextActive;
			// A disabled view misses any toggle, so the current static state is applied again
			// here.
			SetTextActive(isPanelBGVisible);
		}

		private void OnDisable()
		{
			updateTextVisibility -= SetTextActive;
		}

		#endregion MonoBehaviour

		public void SetTextActive(bool active)
		{
			// The requested state is stored so later setters can reapply it. A Special quest hides
			// all text whatever is requested.
			isTextActive = active;
			bool showText = isTextActive;
			if (questType == QuestType.Special)
			{
				showText = false;
			}

			statTextMiddle.gameObject.SetActive(showText);
			statTextRight.gameObject.SetActive(showText);
			goldCardMultiplier.gameObject.SetActive(goldMultiplierVisible && showText);
			xpCardMultiplier.gameObject.SetActive(xpMultiplierVisible && showText);
		}

		public void SetQuestIndex(int zoneBasedIndex)
		{
			// Shown one-based, so index 0 displays "1".
			questIndex.text = (zoneBasedIndex + 1).ToString();
		}

		public void SetQuestType(QuestType questType)
		{
			this.questType = questType;
			// Battle, Explore and Boss map to 0, 1 and 2. Every other type, Special included, maps
			// to 4.
			int typeIndex = 0;
			switch (questType)
			{
				case QuestType.Battle:
					typeIndex = 0;
					break;
				case QuestType.Explore:
					typeIndex = 1;
					break;
				case QuestType.Boss:
					typeIndex = 2;
					break;
				default:
					typeIndex = 4;
					break;
			}

			QuestDataMeshView.SetType(typeIndex);
			countdownTimer.gameObject.SetActive(questType == QuestType.Boss);
			SetTextActive(isTextActive);
		}

		public void SetProgressing()
		{
			countdownTimer.gameObject.SetActive(false);
			QuestDataMeshView.SetRecharging(false);
		}

		public void SetNormalizedProgress(float normalizedProgress)
		{
			QuestDataMeshView.SetNormalizedProgress(normalizedProgress);
		}

		public void SetRecharging()
		{
			if (questType == QuestType.Boss)
			{
				countdownTimer.gameObject.SetActive(true);
			}
			QuestDataMeshView.SetRecharging(true);
		}

		public void SetNormalizedRecharge(float normalizedRecharge, int remainingTurns, float turnDelaySec)
		{
			QuestDataMeshView.SetNormalizedProgress(normalizedRecharge);
			// The countdown is written only while the timer is active, which SetQuestType and
			// SetRecharging allow for Boss quests only. It shows whole seconds: 5 turns at 1.5 s
			// per turn gives (int)7.5 = 7.
			if (countdownTimer.gameObject.activeSelf)
			{
				countdownTimer.text = NumberUtils.GetSuffixedStringTime((int)(remainingTurns * turnDelaySec));
			}
		}

		public void SetLevel(int zeroBasedLevel, int maxLevel)
		{
			int oneBasedLevel = zeroBasedLevel + 1;
			// For example, level 4 of max 10 gives 5/10 = 0.5 and 0.5/0.333 ≈ 1.5, so state 1.
			// Full level 9 of 10 gives 1.0/0.333 ≈ 3.003, so state 3.
			float normalizedLevel = oneBasedLevel / (float)maxLevel;
			int stateIndex = (int)(normalizedLevel / 0.333f);

			QuestDataMeshView.SetState(stateIndex);

			questLevel.text = oneBasedLevel.ToString();
		}

		public void SetCardGoldMultiplier(int cardGoldMultiplier)
		{
			// The badge appears only for multipliers above 1. The text is still written when the
			// badge is hidden.
			goldMultiplierVisible = cardGoldMultiplier > 1;
			QuestDataMeshView.SetGoldMultiplierVisible(goldMultiplierVisible);
			goldCardMultiplier.text = "x" + cardGoldMultiplier;
			SetTextActive(isTextActive);
		}

		public void SetCardXpMultiplier(int cardXpMultiplier)
		{
			xpMultiplierVisible = cardXpMultiplier > 1;
			QuestDataMeshView.SetXpMultiplierVisible(xpMultiplierVisible);
			xpCardMultiplier.text = "x" + cardXpMultiplier;
			SetTextActive(isTextActive);
		}
	}
}
