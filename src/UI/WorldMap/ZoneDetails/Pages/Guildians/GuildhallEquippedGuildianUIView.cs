/*
 * Scene references for a single guildhall slot: the card image, the eject button and the button's
 * image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.WorldMap.ZoneDetails.Pages.Guildians
{
    public class GuildhallEquippedGuildianUIView : MonoBehaviour
    {
        public Image GuildianImage;
        public Image EjectButtonImage;
        public Button EjectButton;
    }
}
