// A zone's scene ("zone0", "zone1"...), as Unity's zone scenes hold it: the additive root, the
// ZoneView with a CityZoneView per city of the zone's data (its guildhall and quest node views in
// the data's order), the zone camera with its touch-to-move panel, and the blob shadow camera.
// The scene is shaped from the zone's ZoneEditorData, which the editor made from the scene.
using System.Collections.Generic;
using System.Linq;
using AppSceneManagement;
using TouchToMoveCam;
using UnityEngine;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Guildhalls;
using World.Zones.Quests;
using ZENDARIX.BlobShadows;
using static Host.SceneBuilder;

namespace Host
{
	internal static class ZoneScenes
	{
		public static bool IsZone(string sceneName)
		{
			return sceneName.StartsWith(ZoneEditorData.ZONE_NAME_PREFIX);
		}

		public static void Build(string sceneName)
		{
			ZoneModel zoneModel = Resources.Load<ZoneEditorData>(sceneName + ZoneEditorData.ZONE_EDITOR_DATA_FILE_SUFFIX).ZoneModel;
			New<AdditiveAppSceneRoot>("AdditiveAppSceneRoot");

			ZoneView zoneView = New<ZoneView>("ZoneView");
			zoneView.ID = sceneName;
			zoneView.zoneTitle = zoneModel.zoneTitle;
			Camera zoneCamera = Under<Camera>(zoneView, "ZoneCamera");
			zoneCamera.transform.position = new Vector3(0f, 107f, -60f);
			zoneCamera.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
			Under<Camera>(zoneView, "BlobShadowCam").gameObject.AddComponent<BlobShadowCam>();
			Under<TouchToMoveCamera>(Under<Canvas>(zoneView, "TouchCanvas"), "TouchToMoveCamera").Camera = zoneCamera;

			Canvas canvas = Under<Canvas>(zoneView, "ZoneCanvas");
			canvas.worldCamera = zoneCamera;
			// A quest node's ZoneBasedIndex is its sibling index, so the nodes of every city
			// share one parent, in index order.
			Transform questNodes = new GameObject("QuestNodes").transform;
			questNodes.SetParent(canvas.transform, false);
			var questNodeViews = new Dictionary<int, QuestNodeZoneView>();
			int lastIndex = zoneModel.CityModels.SelectMany(c => c.QuestNodeModels).Max(n => n.ZoneBasedIndex);
			for (int i = 0; i <= lastIndex; i++)
			{
				questNodeViews[i] = Under<QuestNodeZoneView>(questNodes, "QuestNode" + i);
				questNodeViews[i].transform.localPosition = new Vector3(20f * i, 0f, 15f * (i % 2));
			}

			for (int i = 0; i < zoneModel.CityModels.Length; i++)
			{
				CityModel cityModel = zoneModel.CityModels[i];
				CityZoneView city = Under<CityZoneView>(canvas, cityModel.ID);
				city.transform.localPosition = new Vector3(-40f, 0f, -30f * i);
				Under<MeshFilter>(city, CityZoneView.MESH_TRANSFORM_NAME).gameObject.AddComponent<MeshRenderer>();
				city.GuildhallZoneViews = cityModel.GuildhallModels.Select((guildhall, j) => Guildhall(city, j)).ToArray();
				city.QuestNodeZoneViews = cityModel.QuestNodeModels.Select(n => questNodeViews[n.ZoneBasedIndex]).ToArray();
			}
		}

		private static GuildhallZoneView Guildhall(CityZoneView city, int index)
		{
			GuildhallZoneView view = Under<GuildhallZoneView>(city.GuildHallsContainer, "Guildhall" + index);
			view.transform.localPosition = new Vector3(-15f, 0f, 10f * index);
			return view;
		}
	}
}
