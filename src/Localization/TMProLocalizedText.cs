/*
 * Writes localized text into a TextMeshPro component on the same GameObject. It prefers the UI
 * variant TextMeshProUGUI and falls back to the world-space TextMeshPro.
 */
using TMPro;
using UnityEngine;

namespace Localization
{
	public class TMProLocalizedText : LocalizedTextBase
	{
		private TextMeshProUGUI tmproUGUI;
		private TextMeshPro tmproTextMesh;

		private void setupTextComponent()
		{
			// The components are looked up on the first text update and cached after that.
			if (tmproUGUI != null || tmproTextMesh != null)
			{
				return;
			}
			tmproUGUI = GetComponent<TextMeshProUGUI>();
			if (tmproUGUI == null)
			{
				tmproTextMesh = GetComponent<TextMeshPro>();
				if (tmproTextMesh == null)
				{
					throw new System.Exception("TMProLocalizedText requires either a TextMeshProUGUI or TextMesh Component.");
				}
			}
		}

		protected override void updateTextComponent(string translation)
		{
			setupTextComponent();

			if (tmproUGUI != null)
			{
				tmproUGUI.text = translation;
			} else
			{
				tmproTextMesh.text = translation;
			}
		}

	}
}
