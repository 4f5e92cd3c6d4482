using System;
using Inventory.Guildians;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildianInfo
{
	/// <summary>
	/// One guildian card's details: its name, a "new" badge for a newly gained card, and the text
	/// panel with the guildian's description and idling model.
	/// </summary>
	public class GuildianDetailsUIView : MonoBehaviour
	{
		public Button CloseButton;
		public TMPro.TextMeshProUGUI NameText;
		public GameObject NewCardBadge;
		public GuildianDetailsTextPanelView DetailsTextPanelView;

		/// <summary>
		/// onShowFinished runs once the text panel has faded in.
		/// </summary>
		public void ShowViewSequence(GuildianItemModel guildianItemModel, Action onShowFinished, bool isNewCard)
		{
			NameText.text = guildianItemModel.Name;
			NewCardBadge.SetActive(isNewCard);
			DetailsTextPanelView.ShowPanel(guildianItemModel.GetDescriptionToken(), onShowFinished, guildianItemModel, false, false, true);
		}

		/// <summary>
		/// Clears the text panel and removes its model, ready for the next card.
		/// </summary>
		public void HideView()
		{
			DetailsTextPanelView.HideView();
		}
	}
}
