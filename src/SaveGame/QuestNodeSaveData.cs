/*
 * Holds one quest node's saved state and its compact one- or three-byte encoding.
 * FromQuestNodeModel captures a node: its quest is stored as a position in AvailableQuestModels,
 * and its progress or recharge as a 0-1 fraction. GetBytes packs this state and FromBytes unpacks
 * it, reporting 1 or 3 bytes consumed so callers can step through a buffer. An empty quest is
 * signalled by a zero 3-bit index field.
 */
using System;
using World.Zones.Quests;
using UnityEngine;

namespace SaveGame
{
	public struct QuestNodeSaveData 
	{
		public bool IsQuestEmpty;
		public bool Unlocked; 
		public int AvailableQuestsIndex;
		public bool IsRecharging;
		public int Level;
		public float NormalizedProgress;

		public QuestNodeSaveData(bool isEmpty, bool unlocked, int availableQuestsIndex, bool isRecharging, int level, float normalizedProgress)
		{
			this.IsQuestEmpty = isEmpty;
			this.Unlocked = unlocked;
			this.AvailableQuestsIndex = availableQuestsIndex;
			this.IsRecharging = isRecharging;
			this.Level = level;
			this.NormalizedProgress = normalizedProgress;
		}
		
		// Bytes will be:
		// byte1: 1bit unlocked flag + 3bit quest index + 1bit recharge flag + 3bit high level bits
		// byte2: low level bits
		// byte3: normalized progress scaled to 0-255
		public byte[] GetBytes()
		{
			int unlockedState = Unlocked ? 1 << 7 : 0;

			// The index is stored plus one in three bits, so only indices 0 to 6 can be written.
			// An index of -1 (quest not found by IndexOf) or 7 produces a zero field, and the node
			// is written as empty, keeping only its unlocked flag.
			if (IsQuestEmpty || ((AvailableQuestsIndex + 1) & 7) == 0)
			{
				return new byte[] { (byte)unlockedState };
			}
			else
			{
				int sectionOne = (AvailableQuestsIndex + 1 ) & 7;
				int sectionTwo = IsRecharging ? 1 << 3 : 0;
				// Level is split over 11 bits: mask 1792 moves bits 8-10 into the low three bits
				// of byte one, and byte two holds bits 0-7. Level 300 gives 1 and 44. Higher bits
				// are dropped.
				int sectionThree = (Level & 1792) >> 8; // only need three bits for the high level part
				
				byte firstByte = (byte) (unlockedState | (sectionOne << 4) | sectionTwo | sectionThree); 
			
				byte secondByte = (byte) (Level & 255);
				
				// Progress is quantised to 256 steps: 0.25 becomes 64 and reads back as about
				// 0.251.
				float normalizedVal = Mathf.Round(NormalizedProgress * 255f);
				
				byte thirdByte = (byte) normalizedVal;
				
				return new byte[] {firstByte, secondByte, thirdByte};	
			}
		}

		// Factory methods
		public static QuestNodeSaveData FromQuestNodeModel(QuestNodeModel questNodeModel)
		{
			QuestNodeSaveData questNodeSaveData = new QuestNodeSaveData();
	
			QuestModel questModel = questNodeModel.CurrentQuestModel;

			questNodeSaveData.Unlocked = questNodeModel.Unlocked;
            
			if (questModel == null)
			{
				questNodeSaveData.IsQuestEmpty = true;
			}
			else
			{
				questNodeSaveData.AvailableQuestsIndex = Array.IndexOf(questNodeModel.AvailableQuestModels, questModel);
				questNodeSaveData.IsRecharging = questModel.IsRecharging;
				questNodeSaveData.Level = questModel.Level;
				// A recharging quest saves its recharge fraction in the same slot that otherwise
				// holds quest progress; IsRecharging tells the two apart on load.
				questNodeSaveData.NormalizedProgress = questModel.IsRecharging ? questModel.GetCurrentNormalizedRecharge() : questModel.GetNormalizedProgress();
			}

			return questNodeSaveData;
		}
        
		public static QuestNodeSaveData FromBytes(byte[] bytes, int startIndex, out int numBytesRead)
		{
			QuestNodeSaveData questNodeSaveData = new QuestNodeSaveData();

			// An empty node reads one byte; the unlocked flag in bit 7 is still kept.
			bool isQuestEmpty = ( (bytes[startIndex] >> 4) & 7 ) == 0;
			
			byte firstByte = bytes[startIndex];

			questNodeSaveData.Unlocked = (firstByte & (1 << 7)) > 0;
			
			if (isQuestEmpty)
			{
				questNodeSaveData.IsQuestEmpty = true;
				numBytesRead = 1;
				return questNodeSaveData;
			}

			byte secondByte = bytes[startIndex + 1];
			byte thirdByte = bytes[startIndex + 2];
			
			questNodeSaveData.AvailableQuestsIndex = ((firstByte >> 4) & 7) - 1;
			questNodeSaveData.IsRecharging = ((firstByte >> 3) & 1) == 1;
			
			// Shifting byte one's low three bits up to bits 8-10 rebuilds the high level part; the
			// recharge flag in bit 3 lands on bit 11 and is masked off. For a first byte of 0x91
			// and a second byte of 44, Level is 256 | 44 = 300.
			int highestLevel = (firstByte << 8) & 1792;
			
			questNodeSaveData.Level = highestLevel | secondByte;
			
			questNodeSaveData.NormalizedProgress = thirdByte / 255f;
			
			numBytesRead = 3;
			
			return questNodeSaveData;
		}
	}
}
