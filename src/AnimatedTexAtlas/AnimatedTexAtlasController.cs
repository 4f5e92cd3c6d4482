/*
 * Manages one shared material and a square lookup texture that holds one pixel per registered
 * view, so many quads can animate from one atlas with a single shader. Registration gives each
 * view the first free pixel slot and the material, and subscribes to the view's Updated and
 * Destroyed events. A view then edits its own ShaderPixelData and raises Updated. Update is meant
 * to run each frame. It first applies hide deadlines, then copies dirty views' pixels and
 * re-uploads the texture, but only when some view changed. Destroy tears down the views and the
 * shared resources.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace AnimatedTexAtlas {
	public class AnimatedTexAtlasController {
		/// <summary>
		/// Pixel i of this texture holds the four bytes of the view in slot i.
		/// </summary>
		public Texture2D LookUpTexture;
		
		public Material AtlasMaterial {
			get;
			private set;
		}

		private Texture2D atlasTexture;
		private int lookupTextureDimension;
		private int frameSize;
		private int animFPS;
		private float meshScale;

		
		private List<AnimatedTexAtlasView> allAtlasViews;
		/// <summary>
		/// Runs parallel to lookUpPixels: entry i is the view that owns pixel i, or null when the
		/// slot is free.
		/// </summary>
		private AnimatedTexAtlasView[] pixelIndexToTexAtlasView;
		private Color32[] lookUpPixels;

		/// <summary>
		/// Registration and any view's Updated event set this flag, so Update can skip the copy and
		/// upload when nothing changed.
		/// </summary>
		private bool isUpdateRequired;


		public AnimatedTexAtlasController( Texture2D atlasTexture, int lookupTextureDimension, int frameSize, float meshScale, int animFPS, string shaderName3D, int renderQueueOffset ) {
			this.atlasTexture = atlasTexture;
			this.meshScale = meshScale;
			this.animFPS = animFPS;
			this.lookupTextureDimension = lookupTextureDimension;
			this.frameSize = frameSize;
			
			buildLookUpTexture();
			buildMaterials( shaderName3D, renderQueueOffset );
		}

		public void Destroy() {
			// Iterating a copy keeps the loop valid if destroying a view unregisters it through
			// its Destroyed event and shrinks allAtlasViews.
			var pooledTexAtlasAnims = allAtlasViews.ToArray();
			foreach( var texAtlasAnim in pooledTexAtlasAnims ) {
				UnityEngine.Object.DestroyImmediate( texAtlasAnim.gameObject );
			}

			UnityEngine.Object.Destroy( AtlasMaterial );
			AtlasMaterial = null;

			UnityEngine.Object.Destroy( LookUpTexture );
			LookUpTexture = null;

			pixelIndexToTexAtlasView = null;
			lookUpPixels = null;
			isUpdateRequired = false;
		}

		private void buildLookUpTexture() {
			int pixelCount = lookupTextureDimension * lookupTextureDimension;
			allAtlasViews = new List<AnimatedTexAtlasView>();
			pixelIndexToTexAtlasView = new AnimatedTexAtlasView[pixelCount];
			lookUpPixels = new Color32[pixelCount];
			Color32 clearColor = new Color32( 0, 0, 0, 0 );
			for( int i = 0; i < pixelCount; i++ ) {
				pixelIndexToTexAtlasView[i] = null;
				lookUpPixels[i] = clearColor;
			}

			// Point filtering, clamping and no mipmaps keep each sample on one slot pixel, so
			// neighbouring views' data do not blend.
			LookUpTexture = new Texture2D( lookupTextureDimension, lookupTextureDimension, TextureFormat.RGBA32, false );
			LookUpTexture.wrapMode = TextureWrapMode.Clamp;
			LookUpTexture.filterMode = FilterMode.Point;
			LookUpTexture.SetPixels32( lookUpPixels );
			LookUpTexture.Apply();
		}

		private void buildMaterials( string shaderName3D, int renderQueueOffset ) {
			AtlasMaterial = new Material( Shader.Find( shaderName3D ) );
			
			AtlasMaterial.SetTexture( "_LookupTex", LookUpTexture );
			AtlasMaterial.SetFloat( "_AnimFPS", animFPS );
			AtlasMaterial.SetFloat( "_FrameSize", frameSize );
			AtlasMaterial.mainTexture = atlasTexture;
			// The offset is added to the shader's default queue, so a negative value draws
			// earlier.
			AtlasMaterial.renderQueue = AtlasMaterial.renderQueue + renderQueueOffset;
			
		}

		public void RegisterAnimatedTexAtlasView( AnimatedTexAtlasView animatedTexAtlasView ) {
			// IsRegistered is checked first, so a view held by any controller is rejected even if
			// this controller's list lacks it.
			if( animatedTexAtlasView.IsRegistered ) {
				throw new Exception( "Specified AnimatedTexAtlasView has already been registered with a AnimatedTexAtlasController." );
			}

			if( !allAtlasViews.Contains( animatedTexAtlasView ) ) {
				animatedTexAtlasView.SetMaterialAndData( AtlasMaterial, frameSize, animFPS );
				animatedTexAtlasView.Updated += onTexAtlasImageUpdated;
				animatedTexAtlasView.Destroyed += UnregisterTexAtlasAnim;
				animatedTexAtlasView.IsRegistered = true;
				allAtlasViews.Add( animatedTexAtlasView );

				//set lookup pixels
				for( int i = 0; i < pixelIndexToTexAtlasView.Length; i++ ) {
					// This takes the first free slot. A dimension of 4 gives 16 slots, and a
					// seventeenth registration falls through to the exception below.
					if( pixelIndexToTexAtlasView[i] == null ) {
						pixelIndexToTexAtlasView[i] = animatedTexAtlasView;
						animatedTexAtlasView.IsDirty = true;
						isUpdateRequired = true;
						// Marking the view dirty makes the next Update copy its pixel into slot i.
						// SetLookupIndex gives the view a quad whose uv2 addresses that slot.
						pixelIndexToTexAtlasView[i].SetLookupIndex( i, lookupTextureDimension, meshScale );

						return;
					}
				}

				throw new Exception( "Max animation (pixel) count reached." );
			} else {
				throw new Exception( "TexAtlasAnimationImage instance has already been registered." );
			}
		}

		public void UnregisterTexAtlasAnim( AnimatedTexAtlasView animatedTexAtlasView ) {
			if( !animatedTexAtlasView.IsRegistered ) {
				throw new Exception( "Specified AnimatedTexAtlasView has not been registered. Can't unregister." );
			}
			animatedTexAtlasView.Destroyed -= UnregisterTexAtlasAnim;

			if( !allAtlasViews.Contains( animatedTexAtlasView ) ) {
				return;
			}

			animatedTexAtlasView.IsRegistered = false;
			allAtlasViews.Remove( animatedTexAtlasView );
			animatedTexAtlasView.Updated -= onTexAtlasImageUpdated;

			//clear lookup pixels
			for( int i = 0; i < pixelIndexToTexAtlasView.Length; i++ ) {
				// Only the table entry is freed. The slot's bytes in lookUpPixels stay until a
				// later registration in that slot is marked dirty and overwrites them.
				if( pixelIndexToTexAtlasView[i] == animatedTexAtlasView ) {
					pixelIndexToTexAtlasView[i] = null;
				}
			}
		}

		private void onTexAtlasImageUpdated() {
			isUpdateRequired = true;
		}

		public void Update() {
			for( int i = 0; i < allAtlasViews.Count; i++ ) {
				// A value of -1 means no pending hide. Once Time.time passes the deadline the view
				// is hidden and the timer is reset, so it fires once.
				if( allAtlasViews[i].HideTimeoutSec != -1f && Time.time >= allAtlasViews[i].HideTimeoutSec ) {
					allAtlasViews[i].HideTimeoutSec = -1;
					allAtlasViews[i].Hidden = true;
				}
			}

			if( !isUpdateRequired ) {
				return;
			}

			isUpdateRequired = false;

			// Empty slots are skipped, so views in slots after a freed gap are still refreshed.
			for( int i = 0; i < pixelIndexToTexAtlasView.Length; i++ ) {
				if( pixelIndexToTexAtlasView[i] != null && pixelIndexToTexAtlasView[i].IsDirty ) {
					lookUpPixels[i] = pixelIndexToTexAtlasView[i].ShaderPixelData;
					pixelIndexToTexAtlasView[i].IsDirty = false;
				}
			}
			LookUpTexture.SetPixels32( lookUpPixels );
			LookUpTexture.Apply();
		}
	}
}
