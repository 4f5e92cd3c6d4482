/*
 * Shows details for one guildian card. The controller is created and registered on first use and
 * reused after that. The card is set on every call, and ShowView runs only when the view is not
 * already visible.
 */
using System;
using Inventory.Guildians;
using DIFramework;
using UI.GuildianInfo;

namespace UI.Commands
{
	public class ShowGuildianDetailsUICMD
	{
		private GuildianItemModel guildianItemModel;
		private bool isNewCard;

		/// <summary>
		/// isNewCard defaults to false and is passed straight to SetGuildianCard.
		/// </summary>
		public ShowGuildianDetailsUICMD (GuildianItemModel guildianItemModel, bool isNewCard = false)
		{
			this.guildianItemModel = guildianItemModel;
			this.isNewCard = isNewCard;
		}

		public void Execute ()
		{
			GuildianDetailsUIController guildianDetailsUIController = null;
			if (!AppContext.Container.HasRegisteredInstance<GuildianDetailsUIController> ())
			{
				// Create and wrap in Controler class for additional controller functionality
				GuildianDetailsUIView guildianDetailsUIViewPrefab = UnityEngine.Resources.Load<GuildianDetailsUIView> ("UIViewPrefabs/GuildianDetailsUIView");
				GuildianDetailsUIView guildianDetailsUIView = UnityEngine.Object.Instantiate (guildianDetailsUIViewPrefab) as GuildianDetailsUIView;
				guildianDetailsUIView.transform.SetParent (AppContext.Instance.transform, false);
				guildianDetailsUIView.gameObject.SetActive (false);
				guildianDetailsUIController = new GuildianDetailsUIController (guildianDetailsUIView);
				// Make registered instance for future access
				AppContext.Container.RegisterInstance<GuildianDetailsUIController> (guildianDetailsUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (guildianDetailsUIController);
			} else {
				guildianDetailsUIController = AppContext.Container.GetRegisteredInstance<GuildianDetailsUIController> ();
			}

			// Setting the card while the view is already open swaps the guildian shown, without a
			// second ShowView call.
			guildianDetailsUIController.SetGuildianCard (guildianItemModel, isNewCard);
			if (!guildianDetailsUIController.IsViewVisible)
			{
				guildianDetailsUIController.ShowView ();
			}
		}
	}
}
