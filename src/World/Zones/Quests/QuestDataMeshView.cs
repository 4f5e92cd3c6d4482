/*
 * Stores each quest node's display state in one pixel of a shared 16x16 lookup texture, which is
 * bound globally as _LookupTex. Each mesh's uv2 encodes which pixel is its own. Awake creates the
 * texture on first use, claims a free pixel and copies the mesh with that index written into uv2.
 * Setters write state, type, progress and multiplier flags into the pixel's channels and mark the
 * texture dirty. A static UpdateDispatcher handler uploads the pixel array only when it is dirty,
 * so many setter calls between updates cost one upload.
 */
using System;
using UnityEngine;
using UpdateDispatch;

namespace World.Zones.Quests {
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class QuestDataMeshView : MonoBehaviour {

		/// <summary>
		/// Red holds states 0 to 3, and recharging adds this value, giving 4 to 7.
		/// </summary>
		const int MAX_ONE_BASED_STATE = 4;
		const int MAX_ONE_BASED_TYPE_INDEX = 4;

        const int LOOK_UP_TEX_DIM = 16;
        const string SHADER_LOOKUP_TEX_PROP = "_LookupTex";

        const float LOOKUP_UPDATE_FREQ_SEC = 0.05f;

        static Color32[] lookupTexturePixels;
        static Texture2D lookupTexture;
        static bool isLookupDirty;

        /// <summary>
        /// One slot per pixel, 256 in all; a slot is taken in Awake and released in OnDestroy.
        /// </summary>
        static bool[] lookupIndexOccupied;

        int textureLookupIndex;

        Mesh mesh;
        Color32 color;

        bool goldMultVisible;
        bool xpMultVisible;

        int lastZeroBasedStateIndex;

        bool isRecharging;

        static void SetupLookupTexture (Material sharedMaterial) {

            // The null check makes this setup, including the dispatcher subscription, happen once
            // for all instances.
            if (lookupTexture == null) {
                lookupTexture = new Texture2D(LOOK_UP_TEX_DIM, LOOK_UP_TEX_DIM, TextureFormat.RGBA32, false);
                lookupTexture.wrapMode = TextureWrapMode.Clamp;
                lookupTexture.filterMode = FilterMode.Point;
                lookupTexturePixels = lookupTexture.GetPixels32();

				Shader.SetGlobalTexture (SHADER_LOOKUP_TEX_PROP, lookupTexture);

				lookupIndexOccupied = new bool[LOOK_UP_TEX_DIM * LOOK_UP_TEX_DIM];

				isLookupDirty = true;

                UpdateDispatcher dispatcher = DIFramework.AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
                dispatcher.Updated += uploadTexture;
            }
        }

		static void uploadTexture () {
			if (isLookupDirty) {
				lookupTexture.SetPixels32(lookupTexturePixels);
				lookupTexture.Apply();
				isLookupDirty = false;
			}
		}

        /// <summary>
        /// Scans for the lowest free slot, so freed slots are reused first. Once all 256 are taken,
        /// Awake of the next view throws.
        /// </summary>
        static int getNextFreeLookupIndex () {
            for (int i = 0; i < lookupIndexOccupied.Length; i++) {
                if (!lookupIndexOccupied[i]) {
                    lookupIndexOccupied[i] = true;
                    return i;
                }
            }

            throw new Exception("Couldn't find free lookup index");
        }

        static void freeIndex (int index) {
            lookupIndexOccupied[index] = false;
        }

		void Awake () {

			SetupLookupTexture (GetComponent<Renderer>().sharedMaterial);

			// The index must be claimed before buildMesh, because buildMesh encodes it into uv2.
			textureLookupIndex = getNextFreeLookupIndex();
			buildMesh();

			SetGoldMultiplierVisible(false);
			SetXpMultiplierVisible(false);
			// SetState writes the pixel. Type and progress start at 0 from the default color.
			SetState(0);
		}

		void OnDestroy () {
			// Releases the pixel for reuse. The old channel values stay until the next owner
			// writes them.
			freeIndex(textureLookupIndex);
            UnityEngine.Object.Destroy(mesh);
        }

        void buildMesh () {

			MeshFilter filter = GetComponent<MeshFilter>();
			// A private mesh copy, so writing uv2 affects only this view; it is destroyed in
			// OnDestroy.
			mesh = Instantiate(filter.mesh);

			float uv2IndexApproxMax = LOOK_UP_TEX_DIM * LOOK_UP_TEX_DIM;

			if (textureLookupIndex > uv2IndexApproxMax - 1) {
				throw new Exception("uv2Index must be < " + uv2IndexApproxMax);
            }

			// Every vertex gets (index + 1) / 256 in both uv2 components; for example, index 0
			// gives 1/256 and index 255 gives 1.0.
			float uv2IndexToAssign = (textureLookupIndex + 1) / uv2IndexApproxMax;

			Vector2[] uv2ToAssign = new Vector2[mesh.uv.Length];
			for (int i = 0; i < uv2ToAssign.Length; i++) {
				uv2ToAssign[i] = new Vector2(uv2IndexToAssign, uv2IndexToAssign);
			}

			mesh.uv2 = uv2ToAssign;
			filter.mesh = mesh;

			isLookupDirty = true;
		}

		public void SetRecharging (bool recharging) {
			isRecharging = recharging;

			setCombinedStateAndRechargeFlag();
		}

		// 0 - 3
		public void SetState (int zeroBasedState) {
			lastZeroBasedStateIndex = zeroBasedState;

			if (zeroBasedState >= MAX_ONE_BASED_STATE || zeroBasedState < 0) {
				throw new Exception("State must be between 0 and " + MAX_ONE_BASED_STATE);
			}

			setCombinedStateAndRechargeFlag();
		}

		void setCombinedStateAndRechargeFlag () {

			// For example, state 2 stores 6 in red while recharging and 2 otherwise.
			int zeroBasedStateNumRecharge = isRecharging ? lastZeroBasedStateIndex + MAX_ONE_BASED_STATE : lastZeroBasedStateIndex;

			color.r = (byte) zeroBasedStateNumRecharge;
			lookupTexturePixels[textureLookupIndex] = color;
            isLookupDirty = true;
		}

		public void SetType (int zeroBasedType) {

			if (zeroBasedType < 0) {
				throw new Exception("Type must be greater than 0.");
			}

			// The byte cast wraps values above 255.
			color.g = (byte) zeroBasedType;
			lookupTexturePixels[textureLookupIndex] = color;
            isLookupDirty = true;
		}

		public void SetNormalizedProgress (float progress) {

			if (progress > 1) {
				progress = 1;
			}
			if (progress < 0) {
				progress = 0;
			}

			// Truncates to a byte; for example, 0.5 becomes 127 and 1 becomes 255.
			color.b = (byte) (progress * 255);
			lookupTexturePixels[textureLookupIndex] = color;
            isLookupDirty = true;
		}

		public void SetGoldMultiplierVisible (bool visible) {
			goldMultVisible = visible;
			updateMultipliers();
		}

		public void SetXpMultiplierVisible (bool visible) {
			xpMultVisible = visible;
			updateMultipliers();
		}

		void updateMultipliers () {
			
			// Alpha holds bit flags: 1 means gold, 2 means XP, 3 means both.
			int multFlag = 0;
			if (goldMultVisible) {
				multFlag += 1;
			}
			if (xpMultVisible) {
				multFlag += 2;
			}

			color.a = (byte)multFlag;
			lookupTexturePixels[textureLookupIndex] = color;
            isLookupDirty = true;
        }
    }
}
