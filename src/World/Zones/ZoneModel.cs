/*
 * Serializable zone data plus runtime state that is not serialized: buff multipliers, the
 * registered quest nodes, a circular buffer of per-turn gold and XP, and prestige boss progress.
 * Init sizes the buffer. AddToZoneEarning fills the current slot, OnZonesTurnCompleted moves to
 * the next slot and clears it, and the rate getters sum every slot. Boss kills at the highest
 * available difficulty each set one bit in a byte mask; when all boss bits are set, the next
 * difficulty unlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using Prestige;
using UnityEngine;
using World.Zones.Cities;
using World.Zones.Quests;

namespace World.Zones
{
	[Serializable]
	public class ZoneModel
	{
		public const string ZONE_ID_PREFIX = "zone";

		
		public string               ID;
		public string               zoneTitle;
		public CityModel[]          CityModels;
		[NonSerialized]
		public float                BuffedGoldMultiplier = 1;
		[NonSerialized]
		public float                BuffedXpMultiplier   = 1;
		[NonSerialized]
		private List<QuestNodeModel> allQuestNodeModelsInZone = new List<QuestNodeModel>();

		public PrestigeMultipliersModel PrestigeMultipliersModel;
		
		public bool IsAutoBuilt;
		public bool IsEventZone;
		public int  EventEndYear;
		public int  EventEndMonth;
		public int  EventEndDay;

		private PrestigeDifficultyType prestigeDifficultyType;
		
		[UnityEngine.HideInInspector]
		public PrestigeDifficultyType PrestigeDifficultyType
		{
			get => prestigeDifficultyType;
			set
			{
				prestigeDifficultyType = value;
				// Switching difficulty discards all collected samples, so the rates cover only the
				// new difficulty. This reads the arrays, so Init must have run first.
				for (int index = 0; index < zoneBasedGoldEarningCalculation.Length; index++)
				{
					zoneBasedGoldEarningCalculation[index] = 0;
					zoneBasedXPEarningCalculation[index]   = 0;
				}
			}
		}

		[NonSerialized]
		public byte HighestDifficultyBossDefeatedMask;
		
		[NonSerialized]
		public PrestigeDifficultyType HighestDifficultyAvailable;
		[NonSerialized]
		public PrestigeDifficultyType HighestDifficultyAttempted;

		public List<QuestNodeModel> AllQuestNodeModelsInZone
		{
			get
			{
				// Returns a new sorted copy on every read. Adding to it registers nothing; only
				// AddQuestNodeModel does that.
				return allQuestNodeModelsInZone.OrderBy(x => x.ZoneBasedIndex).ToList();
			}
		}
		
		public int ZeroBasedListIndex = -1;

		public int NumBossNodes { get; private set; }

		[NonSerialized]
		private int zoneIndex = -1;

		public event Action<ZoneModel> PrestigeBossProgressUpdated;
		
		[NonSerialized] private double[] zoneBasedGoldEarningCalculation;
		[NonSerialized] private double[] zoneBasedXPEarningCalculation;

		[NonSerialized] private int currentZoneBasedEarningIndex;
		
		public void Init(int size)
		{
			zoneBasedGoldEarningCalculation = new double[size];
			zoneBasedXPEarningCalculation	= new double[size];
		}

		public void AddQuestNodeModel(QuestNodeModel questNodeModel)
		{
			for (int i = 0; i < AllQuestNodeModelsInZone.Count; i++)
			{
				if (AllQuestNodeModelsInZone[i].ZoneBasedIndex == questNodeModel.ZoneBasedIndex)
				{
					Debug.LogWarning("QuestNodeModel for Zone based index " + questNodeModel.ZoneBasedIndex + " already exists, ignoring.");
					return;
				}
			}

			int questNodeIndex = allQuestNodeModelsInZone.IndexOf(questNodeModel);
			if (questNodeIndex == -1) 
			{
				allQuestNodeModelsInZone.Add (questNodeModel);
				// A node counts toward NumBossNodes when its first available quest is a Boss
				// quest.
				if (questNodeModel.AvailableQuestModels[0].QuestType == QuestType.Boss)
				{
					NumBossNodes++;
				}
			}
		}

		public int GetZoneIndexFromID()
		{
			if (zoneIndex == -1)
			{
				// Cached after the first parse, e.g. "zone7" gives 7; -1 marks "not yet parsed".
				zoneIndex = Int32.Parse(ID.Replace(ZONE_ID_PREFIX, string.Empty));
			}

			return zoneIndex;
		}
		
		public void AddToZoneEarning(double gold, double xp)
		{
			zoneBasedGoldEarningCalculation[currentZoneBasedEarningIndex] += gold;
			zoneBasedXPEarningCalculation[currentZoneBasedEarningIndex] += xp;
		}

		public void OnZonesTurnCompleted()
		{
			currentZoneBasedEarningIndex++;
			if (currentZoneBasedEarningIndex == zoneBasedGoldEarningCalculation.Length)
			{
				// Example with 60 slots: after slot 59 the index wraps to 0, and slot 0, which
				// holds the oldest turn, is cleared for the new turn.
				currentZoneBasedEarningIndex = 0;
			}
			zoneBasedGoldEarningCalculation[currentZoneBasedEarningIndex] = 0;
			zoneBasedXPEarningCalculation[currentZoneBasedEarningIndex] = 0;
		}

		public double GetGoldEarnedRate()
		{
			double val = 0;
			
			for (int index = 0; index < zoneBasedGoldEarningCalculation.Length; index++)
			{
				// The sum spans the whole window, including the turn in progress. It is a total
				// and is not divided by time.
				val += zoneBasedGoldEarningCalculation[index];
			}

			return val;
		}

		public double GetXPEarnedRate()
		{
			double val = 0;
			
			for (int index = 0; index < zoneBasedXPEarningCalculation.Length; index++)
			{
				val += zoneBasedXPEarningCalculation[index];
			}

			return val;
		}

		public void UpdatePrestigeBossProgress(byte shiftedBossIndexBitMask)
		{
			if (this.HighestDifficultyAvailable != this.prestigeDifficultyType)
			{
				// Only progress made at the highest unlocked difficulty counts toward unlocking
				// the next one.
				return;
			}

			// Check if already killed
			if ((this.HighestDifficultyBossDefeatedMask & (1 << shiftedBossIndexBitMask)) > 0)
			{
				// A boss already recorded leaves the mask unchanged and raises no event.
				return;
			}
			
			// Or mask
			this.HighestDifficultyBossDefeatedMask |= (byte)(1 << shiftedBossIndexBitMask);
			
			// Update Difficulty if currently highest difficulty is not the max and all bosses are killed
			if ((int)(this.prestigeDifficultyType) < Enum.GetNames(typeof(PrestigeDifficultyType)).Length - 1)
			{
				// Example: with 3 boss nodes and mask 0b011, boss ordinal 2 sets 0b111. Three
				// kills equal NumBossNodes, so the next difficulty unlocks and the mask resets to
				// 0.
				if (this.GetNumKilledBossesForHighestDifficulty() == this.NumBossNodes)
				{
					this.HighestDifficultyAvailable++;
					this.HighestDifficultyBossDefeatedMask = 0;
				}
			}
			
			// Invoke zone boss progress updated
			PrestigeBossProgressUpdated?.Invoke(this);
		}
		
		public float GetNormalizedPrestigeBossProgressForDifficulty(PrestigeDifficultyType prestigeDifficultyType)
		{
			if (prestigeDifficultyType < HighestDifficultyAvailable)
			{
				// Lower difficulties read as complete, higher ones as untouched, and the highest
				// available one as kills divided by boss count.
				return 1;
			}

			if (prestigeDifficultyType > HighestDifficultyAvailable)
			{
				return 0;
			}

			return (float)this.GetNumKilledBossesForHighestDifficulty() / (float)NumBossNodes;
		}

		private int GetNumKilledBossesForHighestDifficulty()
		{
			int cnt = 0;
			for (int i = 0; i < NumBossNodes; ++i)
			{
				// Counts the set bits among the lowest NumBossNodes positions of the mask.
				cnt += ( (HighestDifficultyBossDefeatedMask >> i) & 0x01) ;
			}

			return cnt;
		}
	}
}
