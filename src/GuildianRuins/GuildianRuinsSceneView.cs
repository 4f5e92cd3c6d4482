/*
 * Places the main camera at a randomly chosen serialized start point on wake. It also exposes the
 * camera, monolith list and nav views to the controller.
 */
using GuildianRuins.Monolith;
using GuildianRuins.Nav;
using UnityEngine;

namespace GuildianRuins
{
	public class GuildianRuinsSceneView : MonoBehaviour
	{
		public const string	RENDER_LAYER	= "AdditiveScene";

		public Camera						MainCamera;
		public MonolithListView	MonolithListView;
		public NavView NavView;


		[SerializeField] private Transform[]	cameraStartPoints;


		private void Awake()
		{
			var startPoint					= cameraStartPoints[Random.Range(0, cameraStartPoints.Length)];
			MainCamera.transform.position	= startPoint.position;
			MainCamera.transform.forward	= startPoint.forward;
		}
	}

}
