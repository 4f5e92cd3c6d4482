/*
 * Hands out monolith element views by cloning a hidden template into each child of the radial
 * layout container, in child order. Each call takes the next unused child, and children are never
 * handed back.
 */
using System;
using UnityEngine;

namespace GuildianRuins.Monolith
{
	public class MonolithListView : MonoBehaviour
	{
		[SerializeField] private MonolithListElemView	listElemViewRef;
		[SerializeField] private RectTransform			monolithsRadialLayoutContainer;

		private int						nextFreeMeshContainerIndex;

		private void Awake()
		{
			// The template stays hidden; each clone is activated explicitly after instantiation.
			listElemViewRef.gameObject.SetActive(false);
		}

		public MonolithListElemView GetNextFreeListElemView(Camera cameraToTween)
		{
			// With N children, the (N+1)th call throws.
			if (nextFreeMeshContainerIndex == monolithsRadialLayoutContainer.childCount)
				throw new Exception("All Monolith Mesh Containers are in use.  Must add more instances to scene. (Current Max = " + monolithsRadialLayoutContainer.childCount + ")");

			var meshContainer				= monolithsRadialLayoutContainer.GetChild(nextFreeMeshContainerIndex) as RectTransform;
			nextFreeMeshContainerIndex++;

			var newMonolithListElemView		= Instantiate(listElemViewRef);
			newMonolithListElemView.gameObject.SetActive(true);
			newMonolithListElemView.CameraToTween	= cameraToTween;
			(newMonolithListElemView.transform as RectTransform).SetParent(meshContainer, false);
			return newMonolithListElemView;
		}
	}
}
