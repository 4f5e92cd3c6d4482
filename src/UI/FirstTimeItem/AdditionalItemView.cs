/*
 * Exposes a new-card label and a container for an additional item.
 */
using UnityEngine;

namespace UI.FirstTimeItem
{
	public class AdditionalItemView : MonoBehaviour
	{
		public GameObject NewCardLabel;
		public Transform AdditionalItemContainer;
	}
}
