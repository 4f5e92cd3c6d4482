using System;
using System.Collections.Generic;
using Inventory;
using Inventory.Guildians;
using Player;

namespace UI.GuildianSelection
{
	/// <summary>
	/// Lets the player pick one of their guildians, leaving out the restricted types. The pick
	/// closes the view and goes to GuildianSelectedHandler; closing without a pick calls nothing.
	/// </summary>
	public class GuildianSelectionUIController : IUIController
	{
		public event Action<IUIController, bool> RequestFocus;
		public event Action<IUIController> ViewShown;
		public event Action<IUIController> ViewHidden;

		public GuildianSelectionUIView GuildianSelectionUIView;

		/// <summary>
		/// Read each time the view is shown; null restricts nothing.
		/// </summary>
		public GuildianType[] RestrictedGuildianTypes;
		public Action<GuildianItemModel> GuildianSelectedHandler;

		public GuildianSelectionUIController(GuildianSelectionUIView guildianSelectionUIView)
		{
			GuildianSelectionUIView = guildianSelectionUIView;
			GuildianSelectionUIView.CloseButton.onClick.AddListener(() => HideView());
			GuildianSelectionUIView.GuildianSelected += onGuildianSelected;
		}

		public bool IsViewVisible
		{
			get { return GuildianSelectionUIView.gameObject.activeSelf; }
		}

		public UIViewType UIViewType
		{
			get { return UIViewType.GuildianSelection; }
		}

		/// <summary>
		/// Lists the player's owned guildians, in inventory order, as they are at this moment.
		/// </summary>
		public void ShowView()
		{
			GuildianSelectionUIView.SetGuildians(getSelectableGuildians());
			GuildianSelectionUIView.gameObject.SetActive(true);

			if (ViewShown != null)
			{
				ViewShown(this);
			}
		}

		public void HideView(bool gamePaused = false)
		{
			GuildianSelectionUIView.gameObject.SetActive(false);

			if (ViewHidden != null)
			{
				ViewHidden(this);
			}
		}

		private List<GuildianItemModel> getSelectableGuildians()
		{
			List<GuildianItemModel> selectable = new List<GuildianItemModel>();
			List<ItemModel> ownedGuildians = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel.GetAllItemsOfType<GuildianItemModel>();
			if (ownedGuildians == null)
			{
				return selectable;
			}

			for (int i = 0; i < ownedGuildians.Count; i++)
			{
				GuildianItemModel guildianItemModel = ownedGuildians[i] as GuildianItemModel;
				if (RestrictedGuildianTypes == null || Array.IndexOf(RestrictedGuildianTypes, guildianItemModel.GuildianType) == -1)
				{
					selectable.Add(guildianItemModel);
				}
			}
			return selectable;
		}

		/// <summary>
		/// The view closes before the handler runs, so the handler sees the selection closed.
		/// </summary>
		private void onGuildianSelected(GuildianItemModel guildianItemModel)
		{
			HideView();
			if (GuildianSelectedHandler != null)
			{
				GuildianSelectedHandler(guildianItemModel);
			}
		}
	}
}
