/*
 * Creates one component initializer per guildian type, skipping All, and applies the right one to
 * a GameObject. A fresh GameObject gets all guildian components added. An object that already has
 * a zone view of another type is unregistered from its old type and repurposed to the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using World.Zones.Guildians;
using Inventory.Guildians;
using World.Zones.Cities;

namespace World.Zones.Guildians
{
    public class GuildianZoneViewFactory
    {
        /// <summary>
        /// Keys are every GuildianType except All, so All has no entry and looking it up throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<GuildianType, GuildianComponentInitializer> guildianTypeToInitializer3D = new Dictionary<GuildianType, GuildianComponentInitializer>();
        public GuildianZoneViewFactory()
        {
            setupInitializers();
        }

        void setupInitializers()
        {
            foreach (GuildianType guildianType in Enum.GetValues(typeof(GuildianType)))
            {
                if (guildianType != GuildianType.All)
                {
                    GuildianComponentInitializer guildianComponentInitializer = new GuildianComponentInitializer(guildianType, GuildianZoneConstants.GUILDIAN_ANIM_FPS);
                    guildianTypeToInitializer3D.Add(guildianType, guildianComponentInitializer);
                }
            }
        }
        public void SetAtlasTextureForGuildian(Texture2D texture2D, GuildianType guildianType)
        {
            // Replaces the atlas texture for every guildian of that type at once, since each type
            // has a single initializer.
            guildianTypeToInitializer3D[guildianType].SetAtlasTexture(texture2D);
        }

        public void Initialize(GameObject gameObject, GuildianType guildianType, bool isUGUI)
        {
            GuildianZoneView existingView = gameObject.GetComponent<GuildianZoneView>();
            if (existingView != null)
            {
                // A view already of the requested type is left as is, with only a warning.
                if (existingView.GuildianType == guildianType)
                {
                    Debug.LogWarning("Attempting to repurpose GuildianAnimator to same type.");
                    return;
                }
                else
                {
                    // Unregister must run before RepurposeComponents, because it checks the view's
                    // type, which repurposing overwrites.
                    guildianTypeToInitializer3D[existingView.GuildianType].Unregister(existingView);
                    guildianTypeToInitializer3D[guildianType].RepurposeComponents(existingView);
                }
            }
            else
            {
                guildianTypeToInitializer3D[guildianType].InitializeComponents(gameObject);
            }            
        }
    }
}
