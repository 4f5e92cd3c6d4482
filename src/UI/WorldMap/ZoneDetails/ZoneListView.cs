/*
 * Builds the world map of zone markers. SetData makes a sprite from the map texture, widens the
 * map image to match the map's aspect ratio, and places one ZoneListElemView per zone placement.
 * Markers are pooled: Clear hides them, and addEntry reuses a hidden one before cloning the
 * template. A selection on any marker is raised again as ZoneSelected, and helper methods set
 * banners and highlights across all markers by zone index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using World;
using World.Zones;

namespace UI.WorldMap.ZoneDetails
{
	public class ZoneListView : MonoBehaviour
	{
		public event Action<ZoneListElemView> ZoneSelected;

		[SerializeField] private Image mapImage;
		[SerializeField] private ZoneListElemView zoneListElemViewRef;
		private Sprite mapImageSprite;

		private List<ZoneListElemView> zoneListElemViews = new List<ZoneListElemView>();

		private void Awake()
		{
			// The template stays inactive; it is only the source for clones.
			zoneListElemViewRef.gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			// Destroys the clones this view instantiated along with the view itself.
			for (int i = 0; i < zoneListElemViews.Count; i++)
				Destroy(zoneListElemViews[i].gameObject);

			zoneListElemViews.Clear();
		}

		public void Clear()
		{
			// The sprite was made with Sprite.Create, so it is destroyed explicitly here; the
			// texture it wraps is left alone.
			if (mapImageSprite != null)
				Destroy(mapImageSprite);

			// Hidden markers count as free slots for addEntry.
			for (int i = 0; i < zoneListElemViews.Count; i++)
				zoneListElemViews[i].gameObject.SetActive(false);
		}

		public void SetData(WorldMapModel worldMapModel, WorldModel worldModel, bool intiallyLocked)
		{
			Clear();

			Texture2D mapTexture = worldMapModel.MapTexture;
			mapImageSprite = Sprite.Create(mapTexture, new Rect(0f, 0f, mapTexture.width, mapTexture.height), new Vector2(0.5f, 0.5f));
			mapImage.sprite = mapImageSprite;

			//Size the map width from its height, keeping the aspect of the map image
			float mapAspect = (worldMapModel.NormalizedMapDimensions.x / worldMapModel.NormalizedMapDimensions.y);

			float mapW;
			// For example, a height of 600 with normalized dimensions of 2 by 1 gives an aspect of
			// 2 and a width of 1200. The height stays as laid out.
			mapW = mapImage.rectTransform.sizeDelta.y * mapAspect;
			
			mapImage.rectTransform.sizeDelta = new Vector2(mapW, mapImage.rectTransform.sizeDelta.y);

			// Markers must be placed after the resize, because placeZone sizes them from the map
			// image's new sizeDelta.
			for (int i = 0; i < worldMapModel.ZonePlacements.Length; i++)
				addEntry(worldMapModel.ZonePlacements[i], worldModel, intiallyLocked);
		}

		private void addEntry(ZoneMapPlacementData zoneMapPlacementData, WorldModel worldModel, bool locked)
		{
			ZoneListElemView listElemView = null;
			int i;
			// Reuses the first inactive marker in list order.
			for (i = 0; i < zoneListElemViews.Count; i++)
			{
				if (!zoneListElemViews[i].gameObject.activeSelf)
				{
					listElemView = zoneListElemViews[i];
					break;
				}
			}

			if (listElemView == null)
			{
				listElemView = Instantiate(zoneListElemViewRef);
				zoneListElemViews.Add(listElemView);

				// Only new instances subscribe, so a reused marker never gets a second handler.
				listElemView.Selected += onZoneSelected;
			}

			listElemView.gameObject.SetActive(true);
			// Passing false keeps the prefab's local layout once the marker is under the map
			// image.
			listElemView.transform.SetParent(mapImage.transform, false);

			// Builds the zone ID from the index; for example, index 4 gives "zone4".
			string zoneID = "zone" + zoneMapPlacementData.ZoneIndex;
			ZoneModel zoneModel = worldModel.GetZoneModelByID(zoneID);

			listElemView.SetData(zoneModel.zoneTitle, zoneMapPlacementData.ZoneIndex);
			listElemView.gameObject.name = zoneID;

			listElemView.SetLocked(locked);
			
			placeZone(listElemView, zoneMapPlacementData);
		}

		private void onZoneSelected(ZoneListElemView selectedZoneListElemView)
		{
			if (ZoneSelected != null)
				ZoneSelected(selectedZoneListElemView);
		}

		public void SetBannersEnabled(bool enabled)
		{
			for (int i = 0; i < zoneListElemViews.Count; i++)
				zoneListElemViews[i].SetBannerEnabled(enabled);
		}

		public void DisableHighlights()
		{
			for (int i = 0; i < zoneListElemViews.Count; i++)
				zoneListElemViews[i].SetHighlighted(false);
		}

		private void placeZone(ZoneListElemView listElemView, ZoneMapPlacementData zoneModelPlacementPair)
		{
			RectTransform rectTransform = listElemView.transform as RectTransform;
			// Setting both anchors to the same normalized point pins the marker to that spot on
			// the map, so sizeDelta becomes its absolute size.
			rectTransform.anchorMin = zoneModelPlacementPair.NormalizedPosition;
			rectTransform.anchorMax = zoneModelPlacementPair.NormalizedPosition;

			//Set the sizeDelta based on the size of the mapimage
			float width = mapImage.rectTransform.sizeDelta.x * zoneModelPlacementPair.NormalizedDimensions.x;
			// For example, a 1200 by 600 map with normalized dimensions of 0.1 by 0.2 gives a 120
			// by 120 marker.
			float height = (mapImage.rectTransform.sizeDelta.y * zoneModelPlacementPair.NormalizedDimensions.y);

			(listElemView.transform as RectTransform).sizeDelta = new Vector2(width, height);
		}

		public ZoneListElemView GetListElemForZoneIndex(int zoneIndex)
		{
			// Returns the first match, which can be a hidden pooled marker that still holds its
			// index from an earlier SetData.
			for (int i = 0; i < zoneListElemViews.Count; i++)
			{
				if (zoneListElemViews[i].ZoneIndex == zoneIndex)
					return zoneListElemViews[i];
			}

			return null;
		}

		public void ShowBannerAndHighlightForZoneIndex(int zoneIndex)
		{
			for (int i = 0; i < zoneListElemViews.Count; i++)
			{
				// All other markers lose their banner and highlight, and a locked marker still
				// keeps its banner hidden.
				zoneListElemViews[i].SetBannerEnabled(zoneListElemViews[i].ZoneIndex == zoneIndex);
				zoneListElemViews[i].SetHighlighted(zoneListElemViews[i].ZoneIndex == zoneIndex);
			}
		}
	}
}
