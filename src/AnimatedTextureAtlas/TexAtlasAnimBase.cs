/*
 * A base behaviour that encodes an animation's row, frame count and flip state into
 * ShaderPixelData bytes and keeps a table of named clips. Each setter ignores unchanged values,
 * checks the range, writes its byte and raises Updated once until whoever consumes the pixel
 * clears IsDirty. Subclasses decide how the lookup index reaches the renderer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace AnimatedTextureAtlas {
	public abstract class TexAtlasAnimBase : MonoBehaviour {

		public event Action Updated;
		public event Action<TexAtlasAnimBase> Destroyed;

		public Color32 ShaderPixelData = new Color32( 0, 0, 0, 0 );

		[HideInInspector]
		public bool IsDirty;
		[HideInInspector]
		public bool IsRegistered;

		private Dictionary<string, TexAtlasAnimationData> nameToAnimationData = new Dictionary<string, TexAtlasAnimationData>();
		/// <summary>
		/// The -1 sentinels make the first Row and FrameCount assignments always differ, so they
		/// get encoded.
		/// </summary>
		private int row = -1;
		private int frameCount = -1;

		private bool flipped;

		protected int textureLookupIndex;

		
		
		public int Row {
			get {
				return row;
			}
			set {
				if( value == row ) {
					return;
				}
				if( value >= 16 || value < 0 ) {
					throw new Exception( "Animation rowns must be between 0 and " + 15 + " inclusive." );
				}
				// Encodes row / 16: row 4 gives 64, and row 15 is pinned to 255.
				ShaderPixelData.r = value == 15 ? (byte)255 : ( byte )( ( float )value / 16 * 256 );
				row = value;

				dispatchUpdateIfNewlyDirty();
			}
		}
		public int FrameCount {
			get {
				return frameCount;
			}
			set {
				if( value == frameCount ) {
					return;
				}
				if( value < 1 || value > 32 ) {
					throw new Exception( "Animation frame count must be between 1 and " + 32 + " inclusive." );
				}
				// Encodes count / 32: 8 frames gives 64, and 32 is pinned to 255.
				ShaderPixelData.g = value == 32 ? (byte)255 : ( byte )( ( float )value / 32 * 256 );
				frameCount = value;

				dispatchUpdateIfNewlyDirty();
			}
		}
		public bool Flipped {
			get {
				return flipped;
			}

			set {
				if( value == flipped ) {
					return;
				}
				// Here b is only ever 0 or 255.
				ShaderPixelData.b = value == false ? ( byte )0 : (byte)255;
				flipped = value;

				dispatchUpdateIfNewlyDirty();
			}
		}

		private void dispatchUpdateIfNewlyDirty() {
			if( IsDirty == false ) {
				IsDirty = true;
				if( Updated != null ) {
					Updated();
				}
			}
		}
		public int TextureLookupIndex {
			get {
				return textureLookupIndex;
			}
		}
		
		public abstract void SetLookupIndex( int index, int lookUpTextureDimension );

		public void AddAnimations( TexAtlasAnimationData[] animations ) {
			for( int i = 0; i < animations.Length; i++ ) {
				AddAnimation( animations[i] );
			}
		}

		public void AddAnimation( TexAtlasAnimationData animationData ) {
			if( nameToAnimationData.ContainsKey( animationData.Name ) ) {
				throw new Exception( "Entry for TexAtlasAnimatioData with name " + animationData.Name + " already exists." );
			}

			nameToAnimationData.Add( animationData.Name, animationData );
		}

		public void ClearAnimations() {
			nameToAnimationData.Clear();
		}

		/// <summary>
		/// Only the row and frame count are applied; Flipped keeps its current value.
		/// </summary>
		public void PlayAnimationByName( string name ) {

			if( nameToAnimationData.ContainsKey( name ) == false ) {
				Debug.LogError( "TexAtlasAnimationImage doesn't contain an entry for animation named: " + name + ".  Ignoring..." );
				return;
			}

			TexAtlasAnimationData animToPlay = nameToAnimationData[name];
			Row = animToPlay.StartRow;
			FrameCount = animToPlay.FrameCount;

		}

		/// <summary>
		/// Destroyed listeners run before the events are cleared, so they can still read this
		/// instance.
		/// </summary>
		public virtual void OnDestroy() {

			if( Destroyed != null ) {
				Destroyed(this);
				Destroyed = null;
			}

			Updated = null;

			nameToAnimationData.Clear();
		}
	}
}
