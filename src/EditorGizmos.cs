/*
 * Provides one shared GUIStyle for world-space labels, built on first access as 18-point bold and
 * reused after that.
 */
using UnityEngine;

public static class EditorGizmos
{
	private static GUIStyle worldLabelGUIStyle;
	public static GUIStyle WorldLabelGUIStyle
	{
		get
		{
			if (worldLabelGUIStyle == null)
			{
				worldLabelGUIStyle = new GUIStyle();
				worldLabelGUIStyle.fontSize = 18;
				worldLabelGUIStyle.fontStyle = FontStyle.Bold;
			}
			return worldLabelGUIStyle;
		}
	}
}
