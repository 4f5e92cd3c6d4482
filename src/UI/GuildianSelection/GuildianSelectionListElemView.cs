using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildianSelection
{
	/// <summary>
	/// One guildian in the selection list.
	/// </summary>
	public class GuildianSelectionListElemView : MonoBehaviour
	{
		public Button SelectButton;
		public TMPro.TextMeshProUGUI NameText;
		public TMPro.TextMeshProUGUI CountText;
	}
}
