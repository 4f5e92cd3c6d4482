/*
 * Canvas-backed news panel component holding only a serialized title string.
 */
using UnityEngine;



using Localization;
using UnityEngine.UI;
using TMPro;

namespace UI.Hud
{
    [RequireComponent(typeof(Canvas))]
    public class NewsPanel : MonoBehaviour
    {
        public string NewsTitle;
    }
}
