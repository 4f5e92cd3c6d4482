/*
 * Marks a currency prefab and names the Resources folder holding them.
 */
using UnityEngine;

namespace Currency
{
	public class CurrencyView : MonoBehaviour
	{
		public const string RESOURCE_PATH = "Currency/";
	}
}
