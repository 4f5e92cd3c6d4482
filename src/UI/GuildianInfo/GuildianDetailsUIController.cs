/*
 * Shows guildian cards one at a time from a queue. SetGuildianCard only enqueues a card, and
 * ShowView dequeues one and starts the view's show sequence with the close button disabled until
 * that sequence reports it has finished. Closing calls HideView, which moves on to the next queued
 * card while any remain. It deactivates the view and raises ViewHidden only when the queue is
 * empty.
 */
using System;
using System.Collections.Generic;
using Inventory.Guildians;
using UnityEngine;

namespace UI.GuildianInfo
{
	public class GuildianDetailsUIController : IUIController
	{
		public event Action<IUIController, bool> RequestFocus;
		public event Action<IUIController> ViewShown;
		public event Action<IUIController> ViewHidden;

		public bool IsViewVisible {get {return GuildianDetailsUiView.gameObject.activeSelf;}}
		public UIViewType UIViewType {get{return UIViewType.GuildianDetails;}}

		public GuildianDetailsUIView GuildianDetailsUiView;

		private Queue<EnqueuedCardInfo> queuedGuildiansToShow = new Queue<EnqueuedCardInfo>();
		
		public GuildianDetailsUIController(GuildianDetailsUIView guildianDetailsUiView)
		{
			GuildianDetailsUiView = guildianDetailsUiView;
			GuildianDetailsUiView.CloseButton.onClick.AddListener(() =>
			{
				// The button is disabled on click and becomes usable again only when the next
				// card's show sequence finishes.
				GuildianDetailsUiView.CloseButton.interactable = false;
				HideView();
			});
		}

		public void ShowView()
		{
			// At least one card must be queued first; Dequeue on an empty Queue throws
			// InvalidOperationException.
			var localCard = queuedGuildiansToShow.Dequeue();
			GuildianDetailsUiView.gameObject.SetActive(true);
			GuildianDetailsUiView.ShowViewSequence(localCard.GuildianItemModel, onShowSequenceFinished, localCard.IsNewCard);
			GuildianDetailsUiView.CloseButton.interactable = false;

			if(ViewShown != null)
			{
				ViewShown(this);
			}
		}

		public void HideView(bool gamePaused = false)
		{
			GuildianDetailsUiView.HideView();
			if (queuedGuildiansToShow.Count > 0)
			{
				// Between cards the view stays active and ViewHidden is not raised.
				ShowView();
				return;
			}
			GuildianDetailsUiView.gameObject.SetActive(false);

			if(ViewHidden != null)
			{
				ViewHidden(this);
			}
		}

		public void SetGuildianCard(GuildianItemModel guildianItemModel, bool newCard)
		{
			queuedGuildiansToShow.Enqueue(new EnqueuedCardInfo(guildianItemModel, newCard));
		}

		private void onShowSequenceFinished()
		{
			GuildianDetailsUiView.CloseButton.interactable = true;
		}

		/// <summary>
		/// Pairs a card with whether it is new, so the flag travels with its card through the
		/// queue.
		/// </summary>
		public struct EnqueuedCardInfo
		{
			public GuildianItemModel GuildianItemModel;
			public bool IsNewCard;

			public EnqueuedCardInfo(GuildianItemModel guildianItemModel, bool isNewCard)
			{
				GuildianItemModel = guildianItemModel;
				IsNewCard = isNewCard;
			}
		}
	}
}
