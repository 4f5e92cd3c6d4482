/*
 * Unity component carrying the resource folder prefix for key assets.
 */
using UnityEngine;

namespace Inventory.ZoneKeys
{
	public class ZoneKeyView : MonoBehaviour
	{
		public const string RESOURCE_PATH = "Keys/";
	}
}
