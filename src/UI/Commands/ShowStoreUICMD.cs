/*
 * Opens the store. When the vault is requested and no ChestInventorySceneController is registered
 * yet, the chest inventory scene is loaded first and onVaultLoaded runs as that command's
 * callback. Otherwise onVaultLoaded runs directly.
 */
using System;
using DIFramework;
using UI.Store;

namespace UI.Commands
{
	public class ShowStoreUICMD
	{
		private bool showVault;
		private bool showScrollBars;
		private string storeIDToSelect;

		/// <summary>
		/// storeIDToSelect defaults to null and is passed straight to SetSpecificIDToSelect.
		/// </summary>
		public ShowStoreUICMD (bool showVault, bool showScrollBars, string storeIDToSelect=null)
		{
			this.showVault = showVault;
			this.showScrollBars = showScrollBars;
			this.storeIDToSelect = storeIDToSelect;
		}

		public void Execute ()
		{
			//Load vault if required
			if (showVault && !AppContext.Container.HasRegisteredInstance<ChestInventory.ChestInventorySceneController> ())
			{				
				new ChestInventory.Commands.ShowChestInventorySceneCMD (onVaultLoaded).Execute ();
			} else {//Otherwise continue to store view setup
				onVaultLoaded ();
			}
		}

		private void onVaultLoaded()
		{
			// Builds or reuses the store controller, then applies the selection ID and scroll
			// settings on every call.
			StoreUIController storeUIController = null;
			if (!AppContext.Container.HasRegisteredInstance<StoreUIController> ())
			{
				// Create and wrap in Controler class for additional controller functionality
				StoreUIView storeUIViewPrefab = UnityEngine.Resources.Load<StoreUIView> ("UIViewPrefabs/StoreUIView");
				StoreUIView storeUIView = UnityEngine.Object.Instantiate (storeUIViewPrefab) as StoreUIView;
				storeUIController = new StoreUIController (storeUIView);
				// Register instances with controllers
				AppContext.Container.RegisterInstance<StoreUIController> (storeUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (storeUIController);
			} else {
				storeUIController = AppContext.Container.GetRegisteredInstance<StoreUIController> ();
			}

			storeUIController.SetSpecificIDToSelect (storeIDToSelect);
			storeUIController.ShowView ();
			// Scroll-area visibility is set after ShowView.
			storeUIController.SetScrollAreasVisability (showScrollBars);
		}
	}
}
