/*
 * Builds an UnlockCondition from a JSON string. JsonUtility fills UnlockCoditionRaw, whose fields
 * are all strings, and each non-empty field is parsed into its typed counterpart while empty ones
 * fall back to None, 0 or null. The result is null for null input, for JSON that yields nothing,
 * or when every field is empty.
 */
using System;
using DIFramework;
using Unlocks;
using UnityEngine;
using World;

namespace Unlocks
{
	public class UnlockCoditionRaw
	{
		public string UnlockType;
		public string UnlockAmount;
		public string UnlockConditionSubTypes;
	}

	public class UnlockCondition
	{
		private const char ARRAY_SEPARATOR = ',';

		public UnlockType UnlockType;
		public double UnlockAmount;
		public ConditionSubType[] UnlockConditionSubTypes;
		public bool IsUnlocked;

		public static UnlockCondition FromRaw(string rawJSON)
		{
			if (rawJSON == null)
			{
				return null;
			}
			UnlockCoditionRaw unlockConditionRaw = JsonUtility.FromJson<UnlockCoditionRaw>(rawJSON);
			if (unlockConditionRaw == null)
			{
				return null;
			}

			UnlockCondition unlockCondition = new UnlockCondition();
			bool returnResult = false;

			if (!string.IsNullOrEmpty(unlockConditionRaw.UnlockType))
			{
				unlockCondition.UnlockType = (UnlockType)int.Parse(unlockConditionRaw.UnlockType);
				returnResult = true;
			}
			else
			{
				unlockCondition.UnlockType = UnlockType.None;
			}

			if (!string.IsNullOrEmpty(unlockConditionRaw.UnlockAmount))
			{
				unlockCondition.UnlockAmount = double.Parse(unlockConditionRaw.UnlockAmount);
				returnResult = true;
			}
			else
			{
				unlockCondition.UnlockAmount = 0;
			}

			if (!string.IsNullOrEmpty(unlockConditionRaw.UnlockConditionSubTypes))
			{
				// Only the whole string is trimmed, so "3, 7" yields the entries "3" and " 7". The
				// checkers read entry 0 as a zone id and entry 1 as a quest node id.
				string[] splitConditionSubTypes = unlockConditionRaw.UnlockConditionSubTypes.Trim().Split(ARRAY_SEPARATOR);
				unlockCondition.UnlockConditionSubTypes = new ConditionSubType[splitConditionSubTypes.Length];
				for(int i = 0; i < splitConditionSubTypes.Length; i++)
				{
					unlockCondition.UnlockConditionSubTypes[i] = new ConditionSubType(splitConditionSubTypes[i]);
				}
				returnResult = true;
			}
			else
			{
				unlockCondition.UnlockConditionSubTypes = null;
			}

			// One usable field is enough: JSON with only an UnlockAmount of "2" still returns a
			// condition, and its type is None.
			if (returnResult)
			{
                return unlockCondition;
			}
			else
			{
				return null;
			}
		}
	}
}
