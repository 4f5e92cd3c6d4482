using System;
using System.Collections.Generic;
using UnityEngine;

namespace BackButtonManager
{
	/// <summary>
	/// Back presses go only to the most recently pushed button.
	/// </summary>
	public class InputKeyBackButtonStack : MonoBehaviour
	{
		public const string GAME_OBJECT_NAME = "AndroidBackButtonStack";

		private static InputKeyBackButtonStack _instance;
		public static InputKeyBackButtonStack Instance
		{
			get
			{
				// Created on first access; nothing here keeps the object alive across scene loads.
				if (_instance == null)
				{
					GameObject gameObj = new GameObject(GAME_OBJECT_NAME);
					_instance = gameObj.AddComponent<InputKeyBackButtonStack>();
				}
				return _instance;
			}
		}

		private bool isBackPressed = false;

		private List<InputKeyBackButton> backButtons = new List<InputKeyBackButton>();

		public void Push(InputKeyBackButton androidBackButton)
		{
			if (backButtons.Contains(androidBackButton))
			{
				// A duplicate would leave the button stacked after one Remove, since List.Remove
				// drops only the first match.
				throw new Exception("Can't add same AndroidBackButton multiple times.");
			}
			backButtons.Add(androidBackButton);
		}

		public void Remove(InputKeyBackButton androidBackButton)
		{
			backButtons.Remove(androidBackButton);
		}

		private void popAndInvoke()
		{
			if (backButtons.Count == 0)
			{
				return;
			}
			InputKeyBackButton androidBackButton = backButtons[backButtons.Count - 1];

			// A non-interactable top button swallows the press; it is not passed down to buttons
			// below it.
			if (androidBackButton.Button.interactable)
			{
				androidBackButton.Button.onClick.Invoke();
			}
		}

		// Only needed because back works as an Axis if its a controller. KeyUp should work but there is a bug
		// in input system and occasional it thinks that back key is repeatedly pressed
		void Update()
		{
			// The press fires once above 0.5 and re-arms only after the axis drops below 0.1, so
			// values in between never retrigger.
			if (!isBackPressed)
			{
				// "Back" must be defined as an axis in the Input Manager, or GetAxisRaw throws.
				if (Input.GetAxisRaw("Back") > 0.5f)
				{
					popAndInvoke();
					isBackPressed = true;
				}
			}
			else if (Input.GetAxisRaw("Back") < 0.1f)
			{
				isBackPressed = false;
			}
		}
	}
}
