/*
 * Defines the per-enemy asset: frame ranges and flags for four clips, plus atlas texture name,
 * frame rate, frame size and mesh scale, all read by EnemyComponentInitializer.
 */
namespace World.Zones.Enemies {
	using UnityEngine;
	using System;

	[Serializable]
	public class AnimData {
		/// <summary>
		/// Frame indices are bytes, so a clip can only address frames 0 to 255.
		/// </summary>
		public byte StartFrameIndex;
		public byte EndFrameIndex;
		public bool PlayFromBeginning;
		public bool HideOnComplete;
	}

	[CreateAssetMenu(fileName = "_ENEMY_NAME_HERE_AnimSet", menuName = "GuildQuest/Enemy Model", order = 1)]
	public class EnemyZoneModel : ScriptableObject {
		public string EnemyID;
		public AnimData SpawnAnimData;
		public AnimData IdeAnimData;
		public AnimData AttackAnimData;
		public AnimData DeathAnimData;
		public string AtlasTextureName;
		public int AnimationFPS = 12;
		public int FrameSize = 64;
		public float MeshScale = 8;
	} 
}
