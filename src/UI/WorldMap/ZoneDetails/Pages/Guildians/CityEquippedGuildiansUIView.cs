/*
 * Shows one city's guildhall slots, each with its equipped guildian's card image or an empty-slot
 * sprite, plus an eject button. Initialize hides every pooled slot, then reuses a pooled slot or
 * clones the hidden template for each guildhall of the city and fills it; slots past the city's
 * guildhall count stay hidden. Card sprites are built from textures once per guildian type and
 * cached, with separate caches for ascended and plain art.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using World.Zones.Cities;
using UI.WorldMap.ZoneDetails.Pages.Guildians;
using Inventory.Guildians;

namespace UI.WorldMap.ZoneDetails.Pages.Guildians
{
    public class CityEquippedGuildiansUIView : MonoBehaviour
    {
        [SerializeField]
        private GuildhallEquippedGuildianUIView initialEquippedGuildhall;
        [SerializeField]
        private Sprite emptySlotSprite;

        private CityModel currentCityModel;
        /// <summary>
        /// Sprite caches keyed by guildian type, one for plain art and one for ascended art, so a
        /// type can hold both.
        /// </summary>
        private Dictionary<GuildianType, Sprite> guildianToSprite = new Dictionary<GuildianType, Sprite>();
        private Dictionary<GuildianType, Sprite> ascendedGuildianToSprite = new Dictionary<GuildianType, Sprite>();

        [HideInInspector]
        public List<GuildhallEquippedGuildianUIView> CityEquippedGuildhalls;
        
        public void Awake()
        {
            // The template serves only as the clone source and stays hidden.
            initialEquippedGuildhall.gameObject.SetActive(false);
        }

        public void Initialize(CityModel cityModel)
        {
            currentCityModel = cityModel;

            for (int x = 0; x < CityEquippedGuildhalls.Count; x++)
            {
                CityEquippedGuildhalls[x].gameObject.SetActive(false);
            }

            for (int j = 0; j < currentCityModel.GuildhallModels.Length; j++)
            {
                GuildhallEquippedGuildianUIView currentGuildhall = null;

                // Only a newly cloned slot gets an eject listener, so each slot receives its
                // listener once for the life of the pool.
                if (CityEquippedGuildhalls.Count <= j)
                {
                    // Copy of the loop index for the closure. The listener reads currentCityModel
                    // at click time, so a reused slot ejects from whichever city was last passed
                    // to Initialize.
                    int index = j;
                    currentGuildhall = Instantiate(initialEquippedGuildhall);
                    currentGuildhall.transform.SetParent(initialEquippedGuildhall.transform.parent, false);
                    currentGuildhall.EjectButton.onClick.AddListener(() => {
                        if (currentCityModel.GuildhallModels[index].GuildianItemModel != null)
                        {
                            // Ejecting lowers the item's equipped count by one, empties the
                            // guildhall and switches the slot to its empty look.
                            currentCityModel.GuildhallModels[index].GuildianItemModel.NumEquipped--;
                            currentCityModel.GuildhallModels[index].GuildianItemModel = null;
                            currentGuildhall.GuildianImage.sprite = emptySlotSprite;
                            currentGuildhall.EjectButton.gameObject.SetActive(false);
                            currentGuildhall.EjectButtonImage.gameObject.SetActive(false);
                        }
                    });
                    CityEquippedGuildhalls.Add(currentGuildhall);
                }
                else
                {
                    currentGuildhall = CityEquippedGuildhalls[j];
                }

                GuildianItemModel guildianModel = currentCityModel.GuildhallModels[j].GuildianItemModel;

                currentGuildhall.gameObject.SetActive(true);
                if (guildianModel != null)
                {
                    Sprite guildianSprite = null;
                    int ascensionState = guildianModel.StarPointsModel.GetZeroBasedAscensionState();
                    // A zero-based ascension state of 4 counts as ascended and selects texture
                    // suffix 4; every other state uses suffix 0. For a type whose name is T, that
                    // loads Cards/ImageTextures/T4 or Cards/ImageTextures/T0.
                    bool isAscended = ascensionState == 4;
                    string ascensionCountStr = isAscended ? ascensionState.ToString() : "0";
                    GuildianType guildianType = guildianModel.GuildianType;
                    if (isAscended)
                    {
                        if (!ascendedGuildianToSprite.ContainsKey(guildianType))
                        {
                            var texture = Resources.Load<Texture2D>("Cards/ImageTextures/" + guildianModel.GuildianType.ToString() + ascensionCountStr);
                            // The sprite covers the whole texture with a centered pivot. It is
                            // cached, so later slots of this type skip Resources.Load.
                            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                            ascendedGuildianToSprite.Add(guildianType, sprite);
                        }
                        guildianSprite = ascendedGuildianToSprite[guildianType];
                    }
                    else
                    {
                        if (!guildianToSprite.ContainsKey(guildianType))
                        {
                            var texture = Resources.Load<Texture2D>("Cards/ImageTextures/" + guildianModel.GuildianType.ToString() + ascensionCountStr);
                            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                            guildianToSprite.Add(guildianType, sprite);
                        }
                        guildianSprite = guildianToSprite[guildianType];
                    }

                    currentGuildhall.GuildianImage.sprite = guildianSprite;
                    currentGuildhall.EjectButton.gameObject.SetActive(true);
                    currentGuildhall.EjectButtonImage.gameObject.SetActive(true);
                }
                else
                {
                    // An empty guildhall shows the empty sprite and hides the eject button.
                    currentGuildhall.GuildianImage.sprite = emptySlotSprite;
                    currentGuildhall.EjectButton.gameObject.SetActive(false);
                    currentGuildhall.EjectButtonImage.gameObject.SetActive(false);
                }
            }
        }
    }
}
