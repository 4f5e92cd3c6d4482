/*
 * Shows the first-time item popup for one catalog item, which is looked up by ID when Execute
 * runs. The controller is built from its prefab and registered on first use, and reused after
 * that.
 */
using System;
using DIFramework;
using Inventory;
using UI.FirstTimeItem;
using UnityEngine;

namespace UI.Commands
{
	public class ShowFirstTimeItemViewCMD
	{
		private string mainItemID;
		private CatalogModel catalogModel;
		private FirstTimeItemUIController firstTimeItemUIController;

		public ShowFirstTimeItemViewCMD (string mainItemID)
		{
			this.mainItemID = mainItemID;
			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
		}

		public void Execute()
		{
			if(!AppContext.Container.HasRegisteredInstance<FirstTimeItemUIController>())
			{
				FirstTimeItemUIView hudUIViewPrefab = Resources.Load<FirstTimeItemUIView>("UIViewPrefabs/FirstTimeItemUIView");
				// Unlike most views in these commands, this one is neither parented under
				// AppContext nor set inactive after it is created.
				FirstTimeItemUIView hudUIView = GameObject.Instantiate(hudUIViewPrefab) as FirstTimeItemUIView;
				firstTimeItemUIController = new FirstTimeItemUIController(hudUIView);

				// Register instances with controllers
				AppContext.Container.RegisterInstance<FirstTimeItemUIController>(firstTimeItemUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController>().RegisterUIController(firstTimeItemUIController);
			}
			else
			{
				firstTimeItemUIController = AppContext.Container.GetRegisteredInstance<FirstTimeItemUIController>();
			}

			// The lookup uses the CatalogModel resolved when the command was constructed.
			firstTimeItemUIController.SetupAndShowViewForItem (catalogModel.GetItemByID(mainItemID));
		}
	}
}
