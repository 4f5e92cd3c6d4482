/*
 * Re-broadcasts Unity's per-frame Update and application focus changes as C# events, so code
 * outside MonoBehaviours can subscribe. Active pauses only the Updated event.
 */
using System;
using UnityEngine;

namespace UpdateDispatch
{
	public class UpdateDispatcher : MonoBehaviour
	{
		public event Action Updated;
		public event Action<bool> ApplicationFocus;

		public bool Active = true;

		private void Update()
		{
			if (Active && Updated != null)
			{
				Updated();
			}
		}

		private void OnApplicationFocus(bool focused)
		{
			if (ApplicationFocus != null)
			{
				ApplicationFocus(focused);
			}
		}
	}
}
