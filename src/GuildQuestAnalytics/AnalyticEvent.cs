/*
 * Analytics message made of a label and a key/value map. Use the constructor: a default struct has
 * a null map.
 */
using System.Collections.Generic;
namespace GuildQuestAnalytics
{
	public struct AnalyticEvent
	{
		public string label;
		public Dictionary<string, object> additionalInformation;
		
		public AnalyticEvent(string l)
		{
			label = l;
			additionalInformation = new Dictionary<string, object>();
		}

		public void AddInformation(string label, object value)
		{
			// Dictionary.Add throws when the same key is added twice.
			additionalInformation.Add(label, value);
		}
	}
}
