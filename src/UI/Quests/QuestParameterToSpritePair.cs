using System;
using UnityEngine;
using World.Zones.Quests;

namespace UI.Quests
{
	/// <summary>
	/// Views index arrays of these by the parameter's value, so entry i must be for
	/// QuestParameter i.
	/// </summary>
	[Serializable]
	public class QuestParameterToSpritePair
	{
		public QuestParameter QuestParameter;
		public Sprite QuestParametersIcon;
	}
}
