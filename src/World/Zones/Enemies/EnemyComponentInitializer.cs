/*
 * Loads one enemy type's model asset and atlas texture from Resources, then builds a single atlas
 * animation controller and the four clip descriptions for that type. Every view of the type
 * registers with that one controller. The controller is ticked from the update dispatcher's
 * Updated event until Destroy unsubscribes it. A fresh GameObject goes through
 * InitializeComponents. A view built for another type goes through RepurposeComponents, after that
 * type's initializer has unregistered it.
 */
namespace World.Zones.Enemies {
	using UnityEngine;
	using System;
	using AnimatedTexAtlas;
	using UpdateDispatch;
	using DIFramework;
	using AppContext = DIFramework.AppContext;

	public class EnemyComponentInitializer {
		/// <summary>
		/// Shared by all instances and only incremented, so each initializer gets its own render
		/// queue: ENEMY_RENDER_QUEUE_OFFSET_START plus its creation order, so the first gets 100
		/// and the third 102.
		/// </summary>
		private static int renderQueueIndex = 0;

		public string EnemyID { get; private set; }

		private int lookupTextureDimension;

		//Components
		private UpdateDispatcher updateDispatcher;
		private AnimatedTexAtlasController animatedTexAtlasController;

		//Animation Data from Resource
		private EnemyZoneModel enemyZoneModel;
		private AtlasAnimationData spawnAtlasAnim;
		private AtlasAnimationData idleAtlasAnim;
		private AtlasAnimationData attackAtlasAnim;
		private AtlasAnimationData deathAtlasAnim;

		/// <summary>
		/// Throws if either the model asset or the atlas texture can't be loaded.
		/// </summary>
		public EnemyComponentInitializer(string enemyID, int lookupTextureDimension = 32) {
			EnemyID = enemyID;
			this.lookupTextureDimension = lookupTextureDimension;

			updateDispatcher = AppContext.Instance.DependencyContainer.GetRegisteredInstance<UpdateDispatcher>();

			// setupAnimationData reads enemyZoneModel, which setupAnimatedAtlasController loads,
			// so this order is required; subscribing last means onUpdated never runs before the
			// controller exists.
			setupAnimatedAtlasController();
			setupAnimationData();

			updateDispatcher.Updated += onUpdated;
		}

		/// <summary>
		/// Unsubscribes before destroying the controller so no later Updated call reaches a
		/// destroyed controller.
		/// </summary>
		public void Destroy() {
			updateDispatcher.Updated -= onUpdated;
			updateDispatcher = null;

			animatedTexAtlasController.Destroy();
			animatedTexAtlasController = null;

			enemyZoneModel = null;

			spawnAtlasAnim = null;
			idleAtlasAnim = null;
			attackAtlasAnim = null;
			deathAtlasAnim = null;
		}

		private void onUpdated() {
			animatedTexAtlasController.Update();
		}

		private void setupAnimatedAtlasController() {
			// With enemy ID "Bat" the model path is "Enemies/Bat"; the texture is then loaded from
			// the same folder under the name the model gives.
			string enemyPath = EnemyConstants.ENEMY_RESOURCE_PATH + EnemyID;
			enemyZoneModel = Resources.Load<EnemyZoneModel>(enemyPath);
			if (enemyZoneModel == null) {
				throw new Exception("EnemyComponentInitializer couldn't load EnemyModel at path: " + enemyPath);
			}

			string atlasTexturePath = EnemyConstants.ENEMY_RESOURCE_PATH + enemyZoneModel.AtlasTextureName;
			Texture2D atlasTexture = Resources.Load<Texture2D>(atlasTexturePath);
			if (atlasTexture == null) {
				throw new Exception("EnemyComponentInitializer couldn't load Enemy Atlas Texture at path: " + atlasTexturePath);
			}

			animatedTexAtlasController = new AnimatedTexAtlasController(
				atlasTexture,
				lookupTextureDimension,
				enemyZoneModel.FrameSize,
				enemyZoneModel.MeshScale,
				enemyZoneModel.AnimationFPS,
				EnemyConstants.ENEMY_SHADER_NAME,
				EnemyConstants.ENEMY_RENDER_QUEUE_OFFSET_START + renderQueueIndex);
			// Incremented after use so the next initializer created gets the next queue.
			renderQueueIndex++;
		}

		/// <summary>
		/// Each clip is named after its EnemyAnimation value and copies the start frame, end frame
		/// and both flags from the model's matching AnimData.
		/// </summary>
		private void setupAnimationData() {
			spawnAtlasAnim = new AtlasAnimationData(
				EnemyAnimation.Spawn.ToString(),
				enemyZoneModel.SpawnAnimData.StartFrameIndex,
				enemyZoneModel.SpawnAnimData.EndFrameIndex,
				enemyZoneModel.SpawnAnimData.PlayFromBeginning,
				enemyZoneModel.SpawnAnimData.HideOnComplete
			);

			idleAtlasAnim = new AtlasAnimationData(
				EnemyAnimation.Idle.ToString(),
				enemyZoneModel.IdeAnimData.StartFrameIndex,
				enemyZoneModel.IdeAnimData.EndFrameIndex,
				enemyZoneModel.IdeAnimData.PlayFromBeginning,
				enemyZoneModel.IdeAnimData.HideOnComplete
			);

			attackAtlasAnim = new AtlasAnimationData(
				EnemyAnimation.Attack.ToString(),
				enemyZoneModel.AttackAnimData.StartFrameIndex,
				enemyZoneModel.AttackAnimData.EndFrameIndex,
				enemyZoneModel.AttackAnimData.PlayFromBeginning,
				enemyZoneModel.AttackAnimData.HideOnComplete
			);

			deathAtlasAnim = new AtlasAnimationData(
				EnemyAnimation.Death.ToString(),
				enemyZoneModel.DeathAnimData.StartFrameIndex,
				enemyZoneModel.DeathAnimData.EndFrameIndex,
				enemyZoneModel.DeathAnimData.PlayFromBeginning,
				enemyZoneModel.DeathAnimData.HideOnComplete
			);
		}

		/// <summary>
		/// Throws if the object already has an EnemyAnimator or AnimatedTexAtlasView, so it only
		/// accepts fresh objects; existing views go through RepurposeComponents instead.
		/// </summary>
		public void InitializeComponents(GameObject gameObject) {
			if (gameObject.GetComponent<EnemyAnimator>() != null) {
				throw new Exception("GameObject already has a EnemyAnimator Component.");
			}

			if (gameObject.GetComponent<AnimatedTexAtlasView>() != null) {
				throw new Exception("GameObject already uses AnimatedTexAtlasView.");
			}

			// Because EnemyZoneView requires EnemyAnimator, Unity adds the animator along with it,
			// which is what EnemyAnimator below returns.
			EnemyZoneView enemyZoneView = gameObject.AddComponent<EnemyZoneView>();
			enemyZoneView.EnemyID = EnemyID;

			EnemyAnimator enemyAnimator = enemyZoneView.EnemyAnimator;

			animatedTexAtlasController.RegisterAnimatedTexAtlasView(enemyAnimator.AnimatedTexAtlasView);

			enemyAnimator.SetAnimations(spawnAtlasAnim, idleAtlasAnim, attackAtlasAnim, deathAtlasAnim);
			// New views start hidden until an animation shows them.
			enemyAnimator.AnimatedTexAtlasView.Hidden = true;
		}

		/// <summary>
		/// Expects the view to have been unregistered from its previous type's controller already;
		/// the old clips are cleared before this type's clips are set.
		/// </summary>
		public void RepurposeComponents(EnemyZoneView enmeyZoneView) {
			enmeyZoneView.EnemyAnimator.AnimatedTexAtlasView.ClearAnimations();
			animatedTexAtlasController.RegisterAnimatedTexAtlasView(enmeyZoneView.EnemyAnimator.AnimatedTexAtlasView);
			enmeyZoneView.EnemyAnimator.SetAnimations(spawnAtlasAnim, idleAtlasAnim, attackAtlasAnim, deathAtlasAnim);
		}

		public void Unregister(EnemyZoneView enemyZoneView) {
			// Refuses views of another enemy ID, since those are registered with a different
			// initializer's controller.
			if (enemyZoneView.EnemyID != EnemyID) {
				throw new Exception("Can't unregister EnemyZoneView of type " + enemyZoneView.EnemyID + ". Expected " + EnemyID);
			}
			animatedTexAtlasController.UnregisterTexAtlasAnim(enemyZoneView.EnemyAnimator.AnimatedTexAtlasView);
		}
	}
}
