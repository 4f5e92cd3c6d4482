using System.Collections.Generic;

namespace Utils
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// The value held for key, or defaultValue when the key is absent.
		/// </summary>
		public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
		{
			TValue value;
			return dictionary.TryGetValue(key, out value) ? value : defaultValue;
		}
	}
}
