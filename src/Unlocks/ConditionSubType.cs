/*
 * Stores a raw string and parses it as a member name of enum T.
 */
namespace Unlocks
{
	using System;

	public class ConditionSubType
	{
		public string RawVal;

		public ConditionSubType(string rawVal)
		{
			this.RawVal = rawVal;
		}

		public T GetSubTypeValue<T>()
		{
			return (T)Enum.Parse(typeof(T), this.RawVal);
		}
	}
}
