/*
 * A mesh version of the animated atlas view. It builds its own quad whose uv2 encodes the lookup
 * slot, and assigns the given material as a shared material.
 */
using System;
using UnityEngine;

namespace AnimatedTextureAtlas {
	[RequireComponent( typeof( MeshRenderer ) )]
	[RequireComponent( typeof( MeshFilter ) )]
	public class TexAtlasAnimMeshRenderer : TexAtlasAnimBase {
		private MeshFilter _meshFilter;
		private MeshRenderer _meshRenderer;

		/// <summary>
		/// The quad size in world units is baked into the vertices, so a change here only takes
		/// effect when the mesh is rebuilt.
		/// </summary>
		[HideInInspector]
		public float BakedScale = 8f;

		public MeshFilter MeshFilter {
			get {
				if( _meshFilter == null ) {
					_meshFilter = GetComponent<MeshFilter>();
				}

				return _meshFilter;
			}
		}

		public MeshRenderer MeshRenderer {
			get {
				if( _meshRenderer == null ) {
					_meshRenderer = GetComponent<MeshRenderer>();
				}

				return _meshRenderer;
			}
		}

		private Mesh createQuadMesh( float uv2Index, int lookUpTextureDimension ) {
			var mesh = new Mesh();

			// Before scaling, the vertices span x from -0.5 to 0.5 and y from 0 to 1, which puts
			// the pivot at bottom centre.
			var vertices = new Vector3[] { 
												new Vector3( .5f, 1, 0 ) * BakedScale, 
												new Vector3( .5f, 0, 0 ) * BakedScale, 
												new Vector3( -.5f, 1, 0 ) * BakedScale, 
												new Vector3( -.5f, 0, 0 ) * BakedScale };

			var uv = new Vector2[] { 
												new Vector2( 1, 1 ), 
												new Vector2( 1, 0 ), 
												new Vector2( 0, 1 ), 
												new Vector2( 0, 0 ) };

			int numPixels = lookUpTextureDimension * lookUpTextureDimension;
			if( uv2Index > numPixels - 1 ) {
				throw new Exception( "uv2Index must be < 255" );
			}
			// Every vertex gets (index + 1) / slot count, so slot 0 of a 16×16 lookup gives 1/256.
			float pixelSize = ( uv2Index + 1 ) / ( float )numPixels;
			var uv2 = new Vector2[] { 
												new Vector2( pixelSize, pixelSize ), 
												new Vector2( pixelSize, pixelSize ), 
												new Vector2( pixelSize, pixelSize ), 
												new Vector2( pixelSize, pixelSize ) };

			var triangles = new int[] {
												0, 1, 2,
												2, 1, 3
											 };


			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.uv2 = uv2;
			
			mesh.triangles = triangles;

			return mesh;
		}

		public override void OnDestroy() {
			base.OnDestroy();
		}

		public void SetMaterial( Material material ) {
			// sharedMaterial assigns the material without creating a per-renderer instance.
			MeshRenderer.sharedMaterial = material;
		}

		public override void SetLookupIndex( int index, int lookUpTextureDimension ) {
			int previousIndex = textureLookupIndex;
			textureLookupIndex = index;

			// The mesh is created on the first call, and rebuilt when the index changes so uv2 points at the new slot.
			if( _meshFilter == null || index != previousIndex ) {
				MeshFilter.mesh = createQuadMesh( index, lookUpTextureDimension );
			}
		}
	}
}
