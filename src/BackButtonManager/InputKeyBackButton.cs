using UnityEngine;
using UnityEngine.UI;

namespace BackButtonManager
{
	/// <summary>
	/// Registers its Button with the back-button stack while this object is enabled.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class InputKeyBackButton : MonoBehaviour
	{
		private Button _button;
		public Button Button
		{
			get
			{
				// The lazy getters let callers use these before Awake has run.
				if (_button == null)
				{
					_button = GetComponent<Button>();
				}
				return _button;
			}
		}

		private GameObject _gameObjectRef;
		public GameObject GameObjectRef
		{
			get
			{
				if (_gameObjectRef == null)
				{
					_gameObjectRef = gameObject;
				}
				return _gameObjectRef;
			}
		}

		void Awake()
		{
			_button = GetComponent<Button>();
			_gameObjectRef = gameObject;
		}

		/// <summary>
		/// Pop and then push back the item, intended for scene panels to bring it to the top
		/// of the stack when Show is called
		/// </summary>
		public void ReStack()
		{
			// Remove comes first because Push throws on a button that is already stacked.
			InputKeyBackButtonStack.Instance.Remove(this);
			InputKeyBackButtonStack.Instance.Push(this);
		}

		/// <summary>
		/// Stack membership follows the enabled state, so a disabled panel never receives back
		/// presses.
		/// </summary>
		private void OnEnable()
		{
			InputKeyBackButtonStack.Instance.Push(this);
		}

		private void OnDisable()
		{
			InputKeyBackButtonStack.Instance.Remove(this);
		}
	}
}
