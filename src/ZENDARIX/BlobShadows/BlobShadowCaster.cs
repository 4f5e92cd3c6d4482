/*
 * Places an inactive copy of the BlobShadows/ShadowGeo resource under this object on the
 * BlobShadows layer, sized by ScaleX and ScaleZ. The copy is shown only once a BlobShadowCam is
 * known, either found in Start or passed to SetBlobShadowCam. Each Update sets the cam's
 * CastersChanged flag when the copy first appears, when its layer is found changed and is
 * restored, or when this object moves.
 */
using System;
using UnityEngine;

namespace ZENDARIX.BlobShadows
{
	public class BlobShadowCaster : MonoBehaviour
	{
		public float ScaleX = 1f;
		public float ScaleZ = 1f;
		public Vector3 LocalRotation;
		public Vector3 LocalPosition;
		
		private GameObject shadowGeoGo;
		private BlobShadowCam blobShadowCam;
		private Vector3 previousPos;
		private Transform transformRef;
		private float prevScaleX;
		private float prevScaleZ;
		private bool geoVisible;
		private int shadowLayer;
		
		void Start()
		{
			Renderer asset = Resources.Load<Renderer>("BlobShadows/ShadowGeo");
			onGeoLoaded(asset);
			blobShadowCam = GameObject.FindObjectOfType<BlobShadowCam>();
			transformRef = transform;
			prevScaleX = ScaleX;
			prevScaleZ = ScaleZ;
		}
		
		void onGeoLoaded(Renderer asset)
		{
			if(gameObject == null)
			{
				return;
			}
			shadowLayer = LayerMask.NameToLayer("BlobShadows");
			// NameToLayer returns -1 when no layer with that name is defined in the project.
			if(shadowLayer == -1)
			{
				throw new Exception("Missing layer named BlobShadows");
			}
			shadowGeoGo = GameObject.Instantiate(asset.gameObject) as GameObject;
			shadowGeoGo.layer = shadowLayer;
			shadowGeoGo.transform.SetParent(transform, false);
			shadowGeoGo.name = "BlobShadowCasterGeo";
			// The resource's own Y scale is kept; only X and Z come from the fields.
			float y = shadowGeoGo.transform.localScale.y;
			shadowGeoGo.transform.localScale = new Vector3(ScaleX, y, ScaleZ);
			shadowGeoGo.transform.localRotation = Quaternion.Euler(LocalRotation);
			shadowGeoGo.transform.localPosition = LocalPosition;
			shadowGeoGo.SetActive(false);
		}
		
		public void SetBlobShadowCam(BlobShadowCam blobShadowCam)
		{
			if(gameObject == null)
			{
				return;
			}
			this.blobShadowCam = blobShadowCam;
		}
		
		void Update()
		{
			if(blobShadowCam == null)
			{
				return;
			}
			if(shadowGeoGo == null)
			{
				return;
			}
			if(blobShadowCam != null && !geoVisible)
			{
				shadowGeoGo.SetActive(true);
				blobShadowCam.CastersChanged = true;
				geoVisible = true;
			}
			if(shadowGeoGo.layer != shadowLayer)
			{
				blobShadowCam.CastersChanged = true;
				shadowGeoGo.layer = shadowLayer;
			}
			// Scale changes are reapplied to the geometry but do not set CastersChanged.
			if(prevScaleX != ScaleX || prevScaleZ != ScaleZ)
			{
				float y = shadowGeoGo.transform.localScale.y;
				shadowGeoGo.transform.localScale = new Vector3(ScaleX, y, ScaleZ);
				prevScaleX = ScaleX;
				prevScaleZ = ScaleZ;
				
			}
			// Only position is compared, so rotating the caster alone does not set CastersChanged.
			if(transformRef.position != previousPos)
			{
				blobShadowCam.CastersChanged = true;
				previousPos = transformRef.position;
			}
		}
	}
}
