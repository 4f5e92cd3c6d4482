/*
 * Raises OnPress as soon as a pointer goes down on this object, not on release; OnButtonPressEvent
 * opens linkedUrl through OpenURLCMD and is not called from within this class.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace OpenURL
{
    public class OpenURLButton : MonoBehaviour, IPointerDownHandler
    {
        [System.Serializable]
        public class ButtonPressEvent : UnityEvent
        {
        }

        [SerializeField]
        string linkedUrl;

        public ButtonPressEvent OnPress = new ButtonPressEvent();

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPress.Invoke();
        }

        public void OnButtonPressEvent()
        {
            new Commands.OpenURLCMD(linkedUrl).Execute();
        }
    }
}
