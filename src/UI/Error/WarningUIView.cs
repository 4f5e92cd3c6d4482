/*
 * Holds the warning panel's text, save button and done marker, and spins the save button while a
 * save runs.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Error
{
    public class WarningUIView : MonoBehaviour
    {
        private const float SAVE_BUTTON_ROTATE_TIME_SEC = 5f;
        private readonly Vector3 SAVE_BUTTON_SPIN_AMOUNT = new Vector3(0f, 0f, -714f);

        public const string VIEW_PREFAB_NAME = "WarningUIView";

        public TextMeshProUGUI warningMessage;
        public Button saveGameButton;
        public GameObject saveGameDone;

        public void SpinSaveGameButton()
        {
            // LocalAxisAdd adds the angle to the current rotation rather than turning to an
            // absolute one.
            saveGameButton.transform.DORotate(SAVE_BUTTON_SPIN_AMOUNT, SAVE_BUTTON_ROTATE_TIME_SEC, RotateMode.LocalAxisAdd);
        }
    }
}
