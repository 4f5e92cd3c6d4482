using UnityEngine;
using System.Collections.Generic;

// Class: TexAtlasAnimationsController
// Description: Manages the building and updating of the shader lookup texture.
namespace AnimatedTextureAtlas
{
	/// <summary>
	/// Holds one 32x32 lookup texture whose 1024 pixels are slots, one per registered animation, so
	/// a controller can hold at most 1024 animations at once.
	/// </summary>
	public class TexAtlasAnimationsController
	{
		// PROPERTIES
		
		public Material AtlasMaterial3D {get; private set;}
		public Sprite AtlasSprite
		{
			get
			{
				// Created on first access and then reused. It covers the whole atlas, with its
				// pivot at the bottom-left corner.
				if(atlasSprite == null)
				{
					atlasSprite = Sprite.Create(atlasTexture,
					                            new Rect(0f,0f,atlasTexture.width,atlasTexture.height),
					                            Vector2.zero);
				}
				return atlasSprite;
			}
		}
		
		// Needs to be accessible from Editor script
		public Texture2D LookUpTexture;
			
		private Sprite atlasSprite;
		private int animFPS;
		private Texture2D atlasTexture;
		private List<TexAtlasAnimBase> allTexAtlasAnims;
		private TexAtlasAnimBase[] pixelIndexToTexAtlasAnims;
		private Color32[] lookUpPixels;
		private bool isUpdateRequired;
		
		public TexAtlasAnimationsController(Texture2D atlasTexture, 
		                                    int animFPS, 
		                                    string shaderName3D,
		                                    int renderQueue3DOffset)
		{
			// The atlas must be exactly 1024x1024 or construction fails before any texture or
			// material is built.
			if(atlasTexture.width != 1024 || atlasTexture.height != 1024)
			{
				throw new System.Exception("Texture atlas width and height must = " + 1024);
			}
			this.animFPS = animFPS;
			this.atlasTexture = atlasTexture;
			buildLookUpTexture();
			buildMaterials(shaderName3D, renderQueue3DOffset);
			
		}
		
		// Builds the shader lookup texture.  This texture is used to determine which
		// shader animations to perform for each pixel in the texture atlas.
		private void buildLookUpTexture()
		{
			allTexAtlasAnims = new List<TexAtlasAnimBase>();
			// 1024 slots match the 32 x 32 lookup pixels. SetPixels32 fills row by row, so slot i
			// is pixel x = i % 32, y = i / 32; for example, slot 33 is pixel (1, 1).
			pixelIndexToTexAtlasAnims = new TexAtlasAnimBase[1024];
			lookUpPixels = new Color32[1024];
			
			// Set all pixels in texture to black
			Color32 noAnimPixel = new Color32(0,0,0,0);
			for(int i=0; i<1024; ++i)
			{
				pixelIndexToTexAtlasAnims[i] = null;
				lookUpPixels[i] = noAnimPixel;
			}
			
			LookUpTexture = new Texture2D(32, 
			                              32, 
			                              TextureFormat.ARGB32, 
			                              false);
			LookUpTexture.wrapMode = TextureWrapMode.Clamp;
			// Point filtering and clamping make each sample return exactly one slot's pixel, with
			// no blending from neighbouring slots.
			LookUpTexture.filterMode = FilterMode.Point;
			
			LookUpTexture.SetPixels32(lookUpPixels);
			LookUpTexture.Apply();
			
		}
		
		private void buildMaterials(string shaderName3D,
		                            int renderQueue3DOffset)
		{
			// The shader must be findable by name at runtime.
			AtlasMaterial3D = new Material(Shader.Find(shaderName3D));
			AtlasMaterial3D.SetTexture("_LookupTex", LookUpTexture);
			AtlasMaterial3D.SetFloat("_AnimFPS",animFPS);
			AtlasMaterial3D.mainTexture = atlasTexture;
			// The offset is added to the shader's own render queue.
			AtlasMaterial3D.renderQueue += renderQueue3DOffset;
		}
		
		// Subscribes to a TexAtlasAnimBase updated event and updates its animation pixel index
		// so that the TexAtlasAnimBase can be processed.
		public void RegisterTexAtlasAnim(TexAtlasAnimBase texAtlasAnimBase)
		{
			if(texAtlasAnimBase.IsRegistered)
			{
				throw new System.Exception("Specified TexAtlasAnimationImage has already been registered with a TexAtlasAnimationsController.");
			}
			
			if(!allTexAtlasAnims.Contains(texAtlasAnimBase))
			{
				(texAtlasAnimBase as TexAtlasAnimMeshRenderer).SetMaterial(AtlasMaterial3D);
				texAtlasAnimBase.Updated += onTexAtlasImageUpdated;
				texAtlasAnimBase.Destroyed += UnregisterTexAtlasAnim;
				texAtlasAnimBase.IsRegistered = true;
				allTexAtlasAnims.Add(texAtlasAnimBase);
				// Takes the lowest free slot, so slots freed by UnregisterTexAtlasAnim are reused.
				// The new animation is marked dirty so the next Update writes its pixel.
				for(int i=0; i < pixelIndexToTexAtlasAnims.Length; ++i )
				{
					if(pixelIndexToTexAtlasAnims[i] == null)
					{
						pixelIndexToTexAtlasAnims[i] = texAtlasAnimBase;
						texAtlasAnimBase.IsDirty = true;
						isUpdateRequired = true;
						pixelIndexToTexAtlasAnims[i].SetLookupIndex(i, 32);
						return;
					}
				}
				// Reached only when all 1024 slots are taken.
				throw new System.Exception("Max animation (pixel) count reached.");
				
				
			}
			// Reached when the instance is already listed even though its IsRegistered flag is
			// false.
			throw new System.Exception("TexAtlasAnimationImage instance has already been registered.");
			
			
		}
		
		// Unsubscribes from a TexAtlasAnimBase's events and frees its animation pixel slot
		// in the lookup texture.
		public void UnregisterTexAtlasAnim(TexAtlasAnimBase texAtlasAnim)
		{
			if(!texAtlasAnim.IsRegistered)
			{
				throw new System.Exception("Specified TexAtlasAnimationImage has not been registered. Can't unregister.");
			}
			texAtlasAnim.Destroyed -= UnregisterTexAtlasAnim;
			if(!allTexAtlasAnims.Contains(texAtlasAnim))
			{
				return;
			}
			texAtlasAnim.IsRegistered = false;
			allTexAtlasAnims.Remove(texAtlasAnim);
			texAtlasAnim.Updated -= onTexAtlasImageUpdated;
			for(int i=0; i < pixelIndexToTexAtlasAnims.Length; ++i )
			{
				if(pixelIndexToTexAtlasAnims[i] == texAtlasAnim)
				{
					pixelIndexToTexAtlasAnims[i] = null;
				}
			}
			
			
		}
		
		// Flags the lookup texture for an update.
		void onTexAtlasImageUpdated()
		{
			isUpdateRequired = true;
		}
		
		// Updates the lookup texture if required.  This method shoudld be placed in a higher
		// level class and called from it Update() loop.
		public void Update()
		{
			if(!isUpdateRequired)
			{
				return;
			}
			
			// Cleared before the rebuild. An animation that changes afterwards raises the flag
			// again through Updated.
			isUpdateRequired = false;
			for(int i=0; i < pixelIndexToTexAtlasAnims.Length; ++i)
			{
				if(pixelIndexToTexAtlasAnims[i] != null && pixelIndexToTexAtlasAnims[i].IsDirty)
				{
					lookUpPixels[i] = pixelIndexToTexAtlasAnims[i].ShaderPixelData;
					pixelIndexToTexAtlasAnims[i].IsDirty = false;

				}
			
			}
			
			// The whole 32x32 array is uploaded, even if only one pixel changed.
			LookUpTexture.SetPixels32(lookUpPixels);
			LookUpTexture.Apply();
			
			
		}
	}
}
