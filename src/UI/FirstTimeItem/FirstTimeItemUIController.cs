/*
 * Shows a popup for an item, titled for a zone key or an event reward, together with 3D views of
 * the item's first-time rewards. SetupAndShowViewForItem runs one SpawnItemViewFromTypeCMD for
 * each reward ID and one for the main item, and each passes its spawned view to onItemViewSpawned.
 * That callback parents the view into FirstTimeItemUIView and counts it. Once every expected view
 * has arrived, the popup is shown and animated. Requests that arrive while a popup is visible or
 * still spawning are queued. Closing destroys the spawned views, hides the popup, asks the
 * guildian controller to show new guildians and then starts the next queued request.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using Inventory.Cards.Guildians;
using Inventory.Commands;
using Inventory.Guildians;
using Player;
using UnityEngine;

namespace UI.FirstTimeItem
{
	public class FirstTimeItemUIController : IUIController
	{
		public event Action<IUIController, bool> RequestFocus;
		public event Action<IUIController> ViewHidden;
		public event Action<IUIController> ViewShown;

		public bool IsViewVisible { get { return firstTimeItemUIView.gameObject.activeSelf; } }
		public UIViewType UIViewType { get { return UIViewType.FirstTimeItem; } }

		public FirstTimeItemUIView firstTimeItemUIView;

		private const string ZONE_KEY_TITLE = "next zone unlocked!";
		private const string EVENT_REWARD_TITLE = "event completed!";

		/// <summary>
		/// Holds requests in arrival order while a popup is busy; onViewClosed starts at most one
		/// per close.
		/// </summary>
		private readonly Queue<ItemModel> requestQueue = new Queue<ItemModel>();

		private CatalogModel catalogModel;
		private PlayerEarnedNewGuildianController playerEarnedNewGuildianController;
		private InventoryModel playerInventoryModel;

		private ItemModel mainItemModel;
		private readonly List<GameObject> allItemViews = new List<GameObject>();
		/// <summary>
		/// Number of spawn callbacks expected for the current popup. A nonzero value means a popup
		/// is being built but is not yet visible, which is why SetupAndShowViewForItem checks it as
		/// well as IsViewVisible.
		/// </summary>
		private int numItemsToSpawn;

		public FirstTimeItemUIController(FirstTimeItemUIView firstTimeItemUIView)
		{
			this.firstTimeItemUIView = firstTimeItemUIView;
			this.firstTimeItemUIView.gameObject.SetActive(false);

			this.firstTimeItemUIView.CloseButton.onClick.AddListener(onViewClosed);

			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			playerEarnedNewGuildianController = AppContext.Container.GetRegisteredInstance<PlayerEarnedNewGuildianController>();
			playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		}

		private void onViewClosed()
		{
			destroyItems();
			HideView();

			// Runs on every close, whether or not a request is queued, and before the next queued
			// item is set up.
			playerEarnedNewGuildianController.ShowNewGuildians();

			if (requestQueue.Count != 0)
			{
				SetupAndShowViewForItem(requestQueue.Dequeue());
			}
		}

		private void destroyItems()
		{
			for (int i = 0; i < allItemViews.Count; i++)
			{
				UnityEngine.Object.Destroy(allItemViews[i]);
			}

			allItemViews.Clear();

			// Resetting to zero lets the next SetupAndShowViewForItem proceed instead of queueing.
			numItemsToSpawn = 0;
		}

		public void HideView(bool gamePaused = false)
		{
			firstTimeItemUIView.gameObject.SetActive(false);

			if (ViewHidden != null)
			{
				ViewHidden(this);
			}
		}

		public void ShowView()
		{
			firstTimeItemUIView.gameObject.SetActive(true);

			if (ViewShown != null)
			{
				ViewShown(this);
			}
		}

		public void SetupAndShowViewForItem(ItemModel mainItemModel)
		{
			if (IsViewVisible || numItemsToSpawn > 0)
			{
				requestQueue.Enqueue(mainItemModel);
				return;
			}

			this.mainItemModel = mainItemModel;
			// Counts the main item first; each reward adds one, so two reward IDs give 3 expected
			// views.
			numItemsToSpawn = 1;

			// Any item type other than ZoneKey gets the event title.
			firstTimeItemUIView.TitleText.text = mainItemModel.ItemType == ItemType.ZoneKey ? ZONE_KEY_TITLE : EVENT_REWARD_TITLE;

			if (mainItemModel.FirstTimeRewardIDs != null && mainItemModel.FirstTimeRewardIDs.Length > 0)
			{
				numItemsToSpawn += mainItemModel.FirstTimeRewardIDs.Length;

				for (int i = 0; i < mainItemModel.FirstTimeRewardIDs.Length; i++)
				{
					var firstTimeItem = catalogModel.GetItemByID(mainItemModel.FirstTimeRewardIDs[i]);
					var spawnItemCommand = new SpawnItemViewFromTypeCMD(firstTimeItem, FirstTimeItemUIView.MESHES_RENDER_LAYER, onItemViewSpawned);
					spawnItemCommand.Execute();
				}
			}

			var spawnMainItemView = new SpawnItemViewFromTypeCMD(mainItemModel, FirstTimeItemUIView.MESHES_RENDER_LAYER, onItemViewSpawned);
			spawnMainItemView.Execute();
		}

		private void onItemViewSpawned(GameObject itemView, ItemModel itemModel)
		{
			// The ID match decides whether the view goes in the main slot or becomes an additional
			// item.
			if (itemModel.ID == mainItemModel.ID)
			{
				firstTimeItemUIView.SetMainItemView(itemView);
				firstTimeItemUIView.MainItemNameText.text = itemModel.Name;
			}
			else
			{
				var isNewGuildian = itemModel as GuildianItemModel != null;
				if (isNewGuildian)
				{
					// Checks the player's own inventory copy: a StackedCount of 1 means this is
					// the only copy held, so the card is marked new.
					var localItemModel = playerInventoryModel.GetItemByID(itemModel.ID);
					var guildianItemModel = localItemModel as GuildianItemModel;
					isNewGuildian &= guildianItemModel.StackedCount == 1;
				}

				firstTimeItemUIView.AddAdditionalItemView(itemView, isNewGuildian);
			}

			allItemViews.Add(itemView.gameObject);

			// With 3 expected views, the popup is shown only on the third callback.
			if (allItemViews.Count == numItemsToSpawn)
			{
				showAndPlayAnimations();
			}
		}

		private void showAndPlayAnimations()
		{
			ShowView();
			firstTimeItemUIView.PlayAnimations();
		}
	}
}
