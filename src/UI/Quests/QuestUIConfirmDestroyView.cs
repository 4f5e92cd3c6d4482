/*
 * Holds a confirm button and a reject button for other code to wire.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI.Quests
{
    public class QuestUIConfirmDestroyView : MonoBehaviour
    {
        public Button confirmButton;
        public Button rejectButton;
    }
}
