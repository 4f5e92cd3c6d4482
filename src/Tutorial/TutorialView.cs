/*
 * Relays calls from the tutorial flow to subscribers as events. Each public method raises its
 * matching event and does nothing when no handler is attached.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;


namespace Tutorial
{
    public class TutorialView : MonoBehaviour
    {
        public const string VIEW_PREFAB_NAME = "TutorialView";

        public Fungus.Flowchart flowchart;

        public event Action<int> GrantPlayerRewardCurrency;
        public event Action<String> GrantPlayerRewardItem;
        public event Action ActivateNewGuildian;


        public void GrantRewardCurrency(int amount)
        {
            if (GrantPlayerRewardCurrency != null)
               GrantPlayerRewardCurrency(amount);
        }

        public void GrantRewardItem(string itemID)
        {
            if (GrantPlayerRewardItem != null)
                GrantPlayerRewardItem(itemID);
        }

        /// <summary>
        /// The value argument isn't passed on; only the parameterless ActivateNewGuildian event is
        /// raised.
        /// </summary>
        public void ActivateNewGuildianView(int value)
        {
            if (ActivateNewGuildian != null)
                ActivateNewGuildian();
        }

    }
}
