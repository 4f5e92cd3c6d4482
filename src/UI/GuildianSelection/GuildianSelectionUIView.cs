using System;
using System.Collections.Generic;
using Inventory.Guildians;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildianSelection
{
	/// <summary>
	/// Lists guildians to choose from. Each entry is a clone of the inactive ListElemViewRef,
	/// named after the guildian's ID, showing its name and how many more halls it can fill; an
	/// entry with none left cannot be chosen.
	/// </summary>
	public class GuildianSelectionUIView : MonoBehaviour
	{
		public event Action<GuildianItemModel> GuildianSelected;

		public Button CloseButton;
		public Transform ListContainer;
		public GuildianSelectionListElemView ListElemViewRef;

		private readonly List<GuildianSelectionListElemView> listElemViews = new List<GuildianSelectionListElemView>();

		private void Awake()
		{
			ListElemViewRef.gameObject.SetActive(false);
		}

		/// <summary>
		/// Replaces the entries shown with one per guildian, in the given order.
		/// </summary>
		public void SetGuildians(List<GuildianItemModel> guildianItemModels)
		{
			for (int i = 0; i < listElemViews.Count; i++)
			{
				Destroy(listElemViews[i].gameObject);
			}
			listElemViews.Clear();

			for (int i = 0; i < guildianItemModels.Count; i++)
			{
				GuildianItemModel guildianItemModel = guildianItemModels[i];
				GuildianSelectionListElemView listElemView = Instantiate(ListElemViewRef);
				listElemView.transform.SetParent(ListContainer, false);
				listElemView.gameObject.name = guildianItemModel.ID;
				listElemView.NameText.text = guildianItemModel.Name;
				listElemView.CountText.text = guildianItemModel.NumEquipableRemaining + "/" + guildianItemModel.StackedCount;
				listElemView.SelectButton.interactable = guildianItemModel.NumEquipableRemaining > 0;
				listElemView.SelectButton.onClick.AddListener(() => onGuildianClicked(guildianItemModel));
				listElemView.gameObject.SetActive(true);
				listElemViews.Add(listElemView);
			}
		}

		private void onGuildianClicked(GuildianItemModel guildianItemModel)
		{
			if (GuildianSelected != null)
			{
				GuildianSelected(guildianItemModel);
			}
		}
	}
}
