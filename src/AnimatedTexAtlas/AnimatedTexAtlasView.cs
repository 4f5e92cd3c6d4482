/*
 * A quad component whose animation state lives in four bytes of ShaderPixelData, which a
 * controller copies into its lookup texture slot. SetMaterialAndData must run first, because it
 * fixes the frame grid used to check and encode frame indices. The property setters encode the
 * start frame (r), end frame (g), flip and hidden state (b) and a start phase (a), then raise
 * Updated once per dirty period. The controller clears IsDirty after copying the pixel.
 * PlayAnimationByName fills these bytes from a named AtlasAnimationData and can set a hide
 * deadline that the controller's Update enforces.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnimatedTexAtlas {
	[RequireComponent( typeof( MeshRenderer ) )]
	[RequireComponent( typeof( MeshFilter ) )]
	public class AnimatedTexAtlasView : MonoBehaviour {

		private const int NUM_RANDOM_ANIM_OFFSETS = 1000;
		private const float HIDE_FRAME_TIME_RATIO = 0.9f;

		/// <summary>
		/// Every view shares this lazily filled table of random phases, read round-robin so
		/// successive views get different start phases.
		/// </summary>
		private static float[] NormalziedRandomAnimOffsets;
		private static int randomAnimOffsetIndex;

		public event Action Updated;
		public event Action<AnimatedTexAtlasView> Destroyed;

		public int FrameSize {
			get;
			private set;
		}
		public int NumFramesPerRow {
			get;
			private set;
		}
		public int NumFrames {
			get;
			private set;
		}
		public int TextureLookupIndex {
			get;
			private set;
		}
		public int Fps {
			get {
				if( fps == -1 ) {
					throw new Exception( "Must call SetMaterialAndData first" );
				}
				return fps;
			}
		}

		/// <summary>
		/// r is the start frame, g the end frame, b is 0 normal, 64 flipped or 255 hidden, and a is
		/// the phase offset. Each byte is read as a 0–255 fraction.
		/// </summary>
		public Color32 ShaderPixelData = new Color32( 0, 0, 0, 0 );
		
		/// <summary>
		/// The controller hides this view when Time.time reaches this value; -1 means none.
		/// </summary>
		[HideInInspector]
		public float HideTimeoutSec;
		[HideInInspector]
		public bool IsDirty;
		[HideInInspector]
		public bool IsRegistered;
		private byte startframeindex;
		private byte endFrameIndex;
		private bool flipped;
		private bool hidden;
		private int fps = -1;

		private Dictionary<string, AtlasAnimationData> nameToAnimationData = new Dictionary<string, AtlasAnimationData>(); 

		private MeshFilter _meshFilter;
		private MeshRenderer _meshRenderer;


		public byte Startframeindex {
			get {
				return startframeindex;
			}
			set {
				// The r != 0 test forces the first assignment through even when it equals the
				// default index 0.
				if( value == startframeindex && ShaderPixelData.r != 0 ) {
					return;
				}

				if( value >= NumFrames || value < 0 ) {
					throw new Exception( "Animation start frame must be between 0 and " + (NumFrames - 1) + " inclusive." );
				}

				// Encodes (index + 1) / NumFrames. With 16 frames, index 3 gives 4/16 * 255 = 63,
				// and the last index is pinned to 255.
				ShaderPixelData.r = value == (NumFrames - 1) ? (byte)255 : (byte)((float)(value + 1) / (float)NumFrames * 255);
				
				startframeindex = value;

				dispatchUpdateIfNewlyDirty();
			}
		}
		public byte EndFrameIndex {
			get {
				return endFrameIndex;
			}
			set {
				if( value == endFrameIndex && ShaderPixelData.g != 0 ) {
					return;
				}

				if( value >= NumFrames || value < 0 ) {
					throw new Exception( "Animation end frame must be between 0 and " + (NumFrames - 1) + " inclusive." );
				}

				ShaderPixelData.g = value == (NumFrames - 1) ? (byte)255 : (byte)((float)(value + 1) / (float)NumFrames * 255);

				endFrameIndex = value;

				dispatchUpdateIfNewlyDirty();
			}
		}
		public bool Flipped {
			get {
				return flipped;
			}
			set {
				// While the view is hidden, b stays 255; the flag is reapplied when Hidden is
				// cleared.
				if( hidden ) {
					return;
				}

				flipped = value;
				ShaderPixelData.b = flipped == false ? (byte)0 : (byte)64;

				dispatchUpdateIfNewlyDirty();
			}
		}
		public bool Hidden {
			get {
				return hidden;
			}
			set {
				hidden = value;
				if( hidden == false ) {
					// Re-running the Flipped setter restores b to 0 or 64.
					Flipped = flipped;
				} else {
					ShaderPixelData.b = 255;
					dispatchUpdateIfNewlyDirty();
				}
			}
		}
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

		private void Awake() {
			HideTimeoutSec = -1;
		}

		/// <summary>
		/// Updated fires only on the change from false to true, so many edits between controller
		/// updates raise a single event.
		/// </summary>
		private void dispatchUpdateIfNewlyDirty() {
			if( IsDirty == false ) {
				IsDirty = true;
				if( Updated != null ) {
					Updated();
				}
			}
		}

		public virtual void OnDestroy() {

			if( Destroyed != null ) {
				Destroyed( this );
				Destroyed = null;
			}

			Updated = null;

			nameToAnimationData.Clear();

			// This clears the offset table for all views; the next request refills it with new
			// random values.
			NormalziedRandomAnimOffsets = null;

			Destroy( MeshFilter.sharedMesh );
			MeshRenderer.material = null;
		}

		public void SetMaterialAndData( Material material, int frameSize, int fps ) {
			MeshRenderer.material = material;
			FrameSize = frameSize;
			// Assumes a square atlas of square frames. A 1024-pixel texture with frameSize 256
			// gives 4 frames per row and 16 frames.
			NumFramesPerRow = material.mainTexture.width / frameSize;
			NumFrames = NumFramesPerRow * NumFramesPerRow;
			
			this.fps = fps;
		}

		public void AddAnimations( AtlasAnimationData[] animations ) {
			for( int i = 0; i < animations.Length; i++ ) {
				AddAnimation( animations[i] );
			}
		}

		public void AddAnimation( AtlasAnimationData animationData ) {
			if( nameToAnimationData.ContainsKey( animationData.Name ) ) {
				throw new Exception( "Entry for TexAtlasAnimatioData with name " + animationData.Name + " already exists." );
			}

			nameToAnimationData.Add( animationData.Name, animationData );
		}

		public void ClearAnimations() {
			nameToAnimationData.Clear();
		}

		public void PlayAnimationByName( string name, bool forceFromBeginning = false ) {

			if( nameToAnimationData.ContainsKey( name ) == false ) {
				Debug.LogError( "TexAtlasAnimationImage doesn't contain an entry for animation named: " + name + ".  Ignoring..." );
				return;
			}

			AtlasAnimationData animToPlay = nameToAnimationData[name];

			// These setters throw unless SetMaterialAndData has already set NumFrames.
			Startframeindex = animToPlay.StartFrameIndex;
			EndFrameIndex = animToPlay.EndFrameIndex;
						
			if( Hidden == true ) {
				Hidden = false;
			}

			int animFrameCount = (animToPlay.EndFrameIndex - animToPlay.StartFrameIndex) + 1;
			
			// The phase comes from level time. Frames 0–7 at 12 fps loop every 0.667 s. At 5 s the
			// loop position is 7.5, so the fraction is 0.5 and a = 128.
			if( animToPlay.PlayFromBeginning || forceFromBeginning ) {
				float loopLength = (float)animFrameCount / (float)Fps;
				float normalizedTime = Time.timeSinceLevelLoad / loopLength;
				float fraction = normalizedTime - (int) normalizedTime;
				ShaderPixelData.a = (byte)(fraction * 256);
				dispatchUpdateIfNewlyDirty();
			} else {
				ShaderPixelData.a = (byte) (getNormalizedRandomAnimOffset() * 256);
			}

			if( animToPlay.HideOnComplete ) {
				// The deadline is 90% of one loop; for example, 8 frames at 12 fps hides after 0.6
				// s.
				HideTimeoutSec = Time.time + ((animFrameCount / (float)Fps) * HIDE_FRAME_TIME_RATIO);
			} else {
				HideTimeoutSec = -1;
			}
		}

		private float frac( float num ) {
			return num - ( int )num;
		}

		public void SetLookupIndex( int index, int lookUpTextureDimension, float meshScale ) {
			int previousIndex = TextureLookupIndex;
			TextureLookupIndex = index;

			// The mesh is built the first time, when no MeshFilter has been cached yet, and rebuilt when the slot changes.
			if( _meshFilter == null || index != previousIndex ) {
				MeshFilter.mesh = createQuadMesh( index, lookUpTextureDimension, meshScale );
			}
		}

		/// <summary>
		/// The quad is one meshScale wide and tall with its pivot at bottom centre. Every uv2 holds
		/// (index + 1) / slot count, so slot 3 of a 4×4 lookup gives 0.25.
		/// </summary>
		private Mesh createQuadMesh( float uv2Index, int lookUpTextureDimension, float meshScale ) {
			var mesh = new Mesh();

			var vertices = new Vector3[] { 
												new Vector3( .5f, 1, 0 ) * meshScale, 
												new Vector3( .5f, 0, 0 ) * meshScale, 
												new Vector3( -.5f, 1, 0 ) * meshScale, 
												new Vector3( -.5f, 0, 0 ) * meshScale };

			var uv = new Vector2[] { 
												new Vector2( 1, 1 ), 
												new Vector2( 1, 0 ), 
												new Vector2( 0, 1 ), 
												new Vector2( 0, 0 ) };

			int numPixels = lookUpTextureDimension * lookUpTextureDimension;
			if( uv2Index > numPixels - 1 ) {
				throw new Exception( "uv2Index must be < " + numPixels );
			}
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

		private static float getNormalizedRandomAnimOffset() {
			if( NormalziedRandomAnimOffsets == null ) {
				NormalziedRandomAnimOffsets = new float[NUM_RANDOM_ANIM_OFFSETS];
				for( int i = 0; i < NUM_RANDOM_ANIM_OFFSETS; i++ ) {
					NormalziedRandomAnimOffsets[i] = UnityEngine.Random.value;
				}
			}
			
			// The index advances before the read, so the first value used is entry 1 and the
			// sequence wraps after 1000.
			randomAnimOffsetIndex++;
			if( randomAnimOffsetIndex == NormalziedRandomAnimOffsets.Length ) {
				randomAnimOffsetIndex = 0;
			}

			return NormalziedRandomAnimOffsets[randomAnimOffsetIndex];
		}
	}
}
