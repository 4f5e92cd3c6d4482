/*
 * Opens the guildian picker, creating and registering its controller the first time and reusing it
 * on later calls. Each call replaces the restricted guildian types and the selection callback on
 * the shared controller before ShowView, so values from an earlier call are always overwritten.
 */
using System;
using DIFramework;
using Inventory.Guildians;
using UI.GuildianSelection;

namespace UI.Commands
{
	public class ShowGuildianSelectionUICMD
	{
		/// <summary>
		/// Forwarded unchanged to RestrictedGuildianTypes, including a null array.
		/// </summary>
		private GuildianType[] restrictedGuildians; 
		/// <summary>
		/// Receives the chosen GuildianItemModel; it replaces whatever handler the shared
		/// controller held before.
		/// </summary>
		private Action<GuildianItemModel> onGuildianSelectedHandler;

		public ShowGuildianSelectionUICMD (GuildianType[] restrictedGuildians, Action<GuildianItemModel> onGuildianSelectedHandler)
		{
			this.restrictedGuildians = restrictedGuildians;
			this.onGuildianSelectedHandler = onGuildianSelectedHandler;
		}

		public void Execute ()
		{
			//Get reference to GuildianSelectionUIController if already registered
			GuildianSelectionUIController guildianSelectionUIController = null;
			if (!AppContext.Container.HasRegisteredInstance<GuildianSelectionUIController> ())
			{
				// Create and wrap in Controler class for additional controller functionality
				GuildianSelectionUIView guildianSelectionUIViewPrefab = UnityEngine.Resources.Load<GuildianSelectionUIView> ("UIViewPrefabs/GuildianSelectionUIView");
				GuildianSelectionUIView guildianSelectionUIView = UnityEngine.Object.Instantiate (guildianSelectionUIViewPrefab) as GuildianSelectionUIView;
				guildianSelectionUIView.transform.SetParent (AppContext.Instance.transform, false);
				guildianSelectionUIView.gameObject.SetActive (false);
				guildianSelectionUIController = new GuildianSelectionUIController (guildianSelectionUIView);
				// Make registered instance for future access
				AppContext.Container.RegisterInstance<GuildianSelectionUIController> (guildianSelectionUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (guildianSelectionUIController);
			} else {
				guildianSelectionUIController = AppContext.Container.GetRegisteredInstance<GuildianSelectionUIController> ();
			}

			guildianSelectionUIController.RestrictedGuildianTypes = restrictedGuildians;
			guildianSelectionUIController.GuildianSelectedHandler = onGuildianSelectedHandler;
			guildianSelectionUIController.ShowView ();
		}
	}
}
