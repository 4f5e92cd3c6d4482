/*
 * Runs one guildhall's spawning. While a guildian is equipped on the model, it listens to zone
 * turns, and after enough turns it spawns guildians up to the hall's capacity. Each guildian goes
 * into the first free slot of three parallel arrays holding its model, controller and optional
 * view. Models and controllers come from shared pools and are returned when a controller reports
 * Despawned. Detaching the hall view frees every guildian view while models and controllers keep
 * running; reattaching fetches fresh views.
 */
namespace World.Zones.Guildhalls {
	using Utils;
	using UnityEngine;
	using System;
	using DIFramework;
	using AppContext = DIFramework.AppContext;
	using Inventory.Cards.Guildians.Abilities;
	using Inventory.Guildians;
	using TurnBased;
	using World.Commands;
	using World.Zones.Guildians;

	public class GuildhallController : IGuildianDestinationProvider, ITurnListener {
		public const int MAX_GUILD_HALLS_PER_ZONE = 10;
		private const float GUILDIAN_SPAWN_OFFSET_X = 5;
		/// <summary>
		/// Raised after each spawn with the new controller, once its model and any view have been
		/// set.
		/// </summary>
		public event Action<GuildianZoneController> GuildianSpawned;

		private GuildhallZoneView guildhallZoneView;
		public GuildhallZoneView GuildhallZoneView {
			get { return guildhallZoneView; }
			// The view may only switch between null and a value; assigning a value over a value,
			// or null over null, throws.
			set {
				if (value == null && guildhallZoneView != null) {
					for (int i = 0; i < spawnedGuildianZoneViews.Length; i++) {
						if (spawnedGuildianZoneViews[i] != null) {
							// Tweens are forced to finish before views return to their pool; the
							// controllers keep running without a view.
							spawnedGuildianZoneViews[i].MovementTween.ForceCompletion();
							viewPoolCollection.GetPoolByType(spawnedGuildianZoneViews[i].GuildianType).Free(spawnedGuildianZoneViews[i]);
							spawnedGuildianZoneViews[i] = null;
							spawnedGuildianZoneControllers[i].GuildianZoneView = null;
						}
					}
				} else if (value != null && guildhallZoneView == null) {
					for (int i = 0; i < spawnedGuildianZoneModels.Length; i++) {
						if (spawnedGuildianZoneModels[i] != null) {
							// On reattach, every slot gets a view of its own guildian's type.
							GuildianZoneView guilidanZoneView = viewPoolCollection.GetPoolByType(spawnedGuildianZoneModels[i].GuildianItemModel.GuildianType).Get();
							spawnedGuildianZoneViews[i] = guilidanZoneView;
							spawnedGuildianZoneControllers[i].GuildianZoneView = guilidanZoneView;
						}
					}
				} else {
					throw new Exception("View must be set to null before setting to different value.");
				}

				// Assigned after the loops so UpdateAndShowAllViews draws on the new view.
				guildhallZoneView = value;
				UpdateAndShowAllViews();
			}
		}

		//Spawned Guildians
		private GuildianZoneViewPoolCollection viewPoolCollection;
		private GuildianZoneModelPool modelPool;
		private GuildianZoneControllerPool controllerPool;
		/// <summary>
		/// Slot i in all three arrays belongs to the same guildian, and a null model marks a free
		/// slot.
		/// </summary>
		private GuildianZoneView[] spawnedGuildianZoneViews;
		private GuildianZoneModel[] spawnedGuildianZoneModels;
		private GuildianZoneController[] spawnedGuildianZoneControllers;

		//Turn Listening
		private TurnDispatcher zoneTurnDispatcher;

		//Data
		private GuildhallModel guildhallModel;
		private GuildianItemModel currentGuildianItemModel;
		private int spawnTurnsElapsed;
		private int numActiveGuildians;
		private byte alternateGuildianSpawnPosition;

		public GuildhallController(GuildhallModel guildhallModel, TurnDispatcher zoneTurnDispatcher) {
			this.guildhallModel = guildhallModel;
			// Equipping or clearing a guildian on the model restarts or stops spawning here.
			this.guildhallModel.GuildianEquipped += SetGuildianToSpawn;
			this.guildhallModel.GuildianCleared += StopSpawning;
			this.zoneTurnDispatcher = zoneTurnDispatcher;

			// Fixed slot count; once every slot holds a model, SpawnGuildian does nothing.
			spawnedGuildianZoneViews = new GuildianZoneView[102];
			spawnedGuildianZoneModels = new GuildianZoneModel[spawnedGuildianZoneViews.Length];
			spawnedGuildianZoneControllers = new GuildianZoneController[spawnedGuildianZoneViews.Length];

			viewPoolCollection = AppContext.Container.GetRegisteredInstance<GuildianZoneViewPoolCollection>();
			modelPool = AppContext.Container.GetRegisteredInstance<GuildianZoneModelPool>();
			controllerPool = AppContext.Container.GetRegisteredInstance<GuildianZoneControllerPool>();
		}

		/// <summary>
		/// Current guildians are sent home first, so a restricted type leaves the hall idle with no
		/// turn listener; otherwise the turn counter restarts at 0.
		/// </summary>
		public void SetGuildianToSpawn(GuildianItemModel guildianItemModel) {
			StopSpawning();

			if (guildhallModel.IsGuildianTypeRestricted(guildianItemModel.GuildianType)) {
				Debug.LogWarning("GuildhallController can't equip restricted guildian " + guildianItemModel.GuildianType.ToString() + ". Ignoring.");
				return;
			}

			currentGuildianItemModel = guildianItemModel;
			spawnTurnsElapsed = 0;
			zoneTurnDispatcher.AddListener(this);

			UpdateAndShowAllViews();
		}

		/// <summary>
		/// Removing the listener and clearing the item model stops further spawns, and the mesh
		/// falls back to GuildianType.All.
		/// </summary>
		public void StopSpawning() {
			//Causes spawned Guildians to go home to be cleared up.
			for (int i = 0; i < spawnedGuildianZoneControllers.Length; i++) {
				if (spawnedGuildianZoneControllers[i] != null) {
					spawnedGuildianZoneControllers[i].ForceDespawn();
				}
			}

			zoneTurnDispatcher.RemoveListener(this);
			currentGuildianItemModel = null;
			UpdateAndShowAllViews();
		}

		private void UpdateAndShowAllViews() {
			updateAndShowGuildhallMesh(currentGuildianItemModel != null ? currentGuildianItemModel.GuildianType : GuildianType.All);
			ShowAndUpdateGuildhallDataView();
		}

		private void updateAndShowGuildhallMesh(GuildianType guildianType) {
			if (GuildhallZoneView != null) {
				new SetGuildhallMeshCMD(GuildhallZoneView, guildhallModel, guildianType).Execute();
			}
		}

		private void ShowAndUpdateGuildhallDataView() {
			if (guildhallZoneView != null) {
				// The data panel is shown only while a guildian is equipped.
				guildhallZoneView.GuildhallZoneDataView.gameObject.SetActive(currentGuildianItemModel != null);
				guildhallZoneView.GuildhallZoneDataView.SetCurrentGuildianCount(numActiveGuildians, guildhallModel.GetCurrentCapacityWithGilding());
				// Progress reaches 1 one turn before a spawn: with TotalSpawnTurns 4, elapsed
				// counts 0, 1, 2, 3 show 0, 1/3, 2/3, 1.
				guildhallZoneView.GuildhallZoneDataView.SetNormalizedProgressToSpawn(spawnTurnsElapsed / (float)(guildhallModel.TotalSpawnTurns - 1));
			}
		}

		/// <summary>
		/// Returns the slot's model and controller to their pools, unhooking the controller's
		/// callbacks first so a pooled controller can't call back here. The view is freed only when
		/// one is attached.
		/// </summary>
		private void freeGuildianAtIndex(int index) {
			modelPool.Free(spawnedGuildianZoneModels[index]);
			spawnedGuildianZoneModels[index] = null;

			GuildianZoneController spawnedController = spawnedGuildianZoneControllers[index];
			spawnedController.Despawned -= onGuildianDespawned;
			spawnedController.ReturnToGuildhall = null;

			controllerPool.Free(spawnedGuildianZoneControllers[index]);
			spawnedGuildianZoneControllers[index] = null;

			--numActiveGuildians;
			ShowAndUpdateGuildhallDataView();

			if (spawnedGuildianZoneViews[index] != null) {
				GuildianZoneView view = spawnedGuildianZoneViews[index];
				viewPoolCollection.GetPoolByType(view.GuildianType).Free(view);
				spawnedGuildianZoneViews[index] = null;
			}
		}

		//ITurnListener:
		public void onNextTurnStarted() {
			// Counts turns since the last spawn or equip. With TotalSpawnTurns 4, the fourth turn
			// spawns, and SpawnGuildian resets the counter to 0.
			++spawnTurnsElapsed;
			ShowAndUpdateGuildhallDataView();

			if (spawnTurnsElapsed < guildhallModel.TotalSpawnTurns) {
				return;
			}

			// At capacity the counter keeps growing, so a spawn happens on the first turn after a
			// slot frees up.
			if (numActiveGuildians >= guildhallModel.GetCurrentCapacityWithGilding()) {
				return;
			}

			SpawnGuildian();

			//Extra Guildian for double spawn gilding:
			if (numActiveGuildians < guildhallModel.GetCurrentCapacityWithGilding() && guildhallModel.HasGildedDoubleSpawn) {
				SpawnGuildian();
			}

			if (currentGuildianItemModel.GuildianType == GuildianType.Royal && numActiveGuildians < guildhallModel.GetCurrentCapacityWithGilding()) {
				foreach (GuildianAbilityBase guildianAbilityModel in currentGuildianItemModel.GetActiveAbilities()) {
					if (guildianAbilityModel.GuildianAbilityType == GuildianAbilityType.Sidekick) {
						SpawnGuildian();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Takes the lowest free slot; when none is free nothing spawns and the counter isn't
		/// reset.
		/// </summary>
		private void SpawnGuildian() {
			int spawnIndex = -1;
			for (int i = 0; i < spawnedGuildianZoneModels.Length; i++) {
				if (spawnedGuildianZoneModels[i] == null) {
					spawnIndex = i;
					break;
				}
			}
			if (spawnIndex == -1) {
				return;
			}

			GuildianZoneModel guildianZoneModel = modelPool.Get();
			guildianZoneModel.GuildianItemModel = currentGuildianItemModel;
			// The guildhall is the starting point recorded for the new guildian.
			guildianZoneModel.PreviousDestination.SetToGuildhall(this);
			spawnedGuildianZoneModels[spawnIndex] = guildianZoneModel;

			GuildianZoneController guildianZoneController = controllerPool.Get();
			guildianZoneController.ZoneTurnDispatcher = zoneTurnDispatcher;
			// Removing first keeps the handler from being added twice to a reused controller.
			guildianZoneController.Despawned -= onGuildianDespawned; //Just in case it's already registered for some reason.
			guildianZoneController.Despawned += onGuildianDespawned;
			guildianZoneController.ReturnToGuildhall = onReturnToGuildhallStarted;
			guildianZoneController.GuildianZoneModel = guildianZoneModel;

			spawnedGuildianZoneControllers[spawnIndex] = guildianZoneController;

			spawnTurnsElapsed = 0;
			++numActiveGuildians;

			ShowAndUpdateGuildhallDataView();

			// Without a hall view the guildian runs without one; the setter attaches a view later.
			if (GuildhallZoneView != null) {
				GuildianZoneView view = viewPoolCollection.GetPoolByType(currentGuildianItemModel.GuildianType).Get();
				view.transform.position = GuildhallZoneView.transform.position;

				spawnedGuildianZoneViews[spawnIndex] = view;

				guildianZoneController.GuildianZoneView = view;
			}

			if (GuildianSpawned != null) {
				GuildianSpawned(guildianZoneController);
			}
		}

		/// <summary>
		/// The current target becomes the previous destination before the hall is set as the next
		/// one, then the guildian walks back.
		/// </summary>
		private void onReturnToGuildhallStarted(GuildianZoneController guildianZoneController) {
			guildianZoneController.GuildianZoneModel.PreviousDestination.CopyFrom(guildianZoneController.GuildianZoneModel.NextDestination);
			guildianZoneController.GuildianZoneModel.NextDestination.SetToGuildhall(this);
			guildianZoneController.Walk(true);
		}

		/// <summary>
		/// Matches by reference; a controller not found in the array is ignored.
		/// </summary>
		private void onGuildianDespawned(GuildianZoneController guildianZoneController) {
			for (int i = 0; i < spawnedGuildianZoneControllers.Length; i++) {
				if (spawnedGuildianZoneControllers[i] == guildianZoneController) {
					freeGuildianAtIndex(i);
					break;
				}
			}
		}

		//IGuildianDestinationProvider:
		public Vector3 GetGuildianDestination() {
			// Without a view this returns Vector3.zero and doesn't advance the rotation.
			if (GuildhallZoneView == null) {
				return Vector3.zero;
			}

			Vector3 destinationPosition = GuildhallZoneView.GetWorldPosition();
			// Successive calls cycle through three positions: centre, 5 units right, 5 units left,
			// then centre again.
			if (alternateGuildianSpawnPosition > 0) {
				destinationPosition.x += alternateGuildianSpawnPosition == 1 ? GUILDIAN_SPAWN_OFFSET_X : -GUILDIAN_SPAWN_OFFSET_X;
			}

			++alternateGuildianSpawnPosition;
			if (alternateGuildianSpawnPosition > 2) {
				alternateGuildianSpawnPosition = 0;
			}
			return destinationPosition;
		}
	} 
}
