/*
 * Prepares a guildian view on a given object. It resolves the GuildianZoneViewFactory from the
 * app's dependency container, parses the type name into a GuildianType, and initializes the
 * factory with a flag that is true for UI objects. Objects without a RectTransform also receive a
 * blob shadow caster with a fixed scale, a fixed offset and a -45 degree Y rotation.
 */
using System;
using DIFramework;
using Inventory.Guildians;
using UnityEngine;
using ZENDARIX.BlobShadows;

namespace World.Zones.Guildians.Commands
{
    public static class CreateGuildianZoneViewSCMD
    {
        private const float SHADOW_SCALE_X = 5;
        private const float SHADOW_SCALE_Z = 7;

        private const float SHADOW_X_OFFSET = 0;
        private const float SHADOW_Y_OFFSET = 0.05f;
        private const float SHADOW_Z_OFFSET = 1.9f;
        private const float SHADOW_Y_ROTATION = -45;

        public static void Execute(string guildianTypeString, GameObject targetGameObject)
        {
            GuildianZoneViewFactory guildianZoneViewFactory = AppContext.Instance.DependencyContainer.GetRegisteredInstance<GuildianZoneViewFactory>();
            // Enum.Parse is case-sensitive and throws on any name that is not a GuildianType
            // member.
            GuildianType guildianType = (GuildianType)Enum.Parse(typeof(GuildianType), guildianTypeString);
            RectTransform rectTransform = targetGameObject.GetComponent<RectTransform>();
            
            // if we found a rect transform, we can assume we are in the ui
            // so we don't create any shadows
            if (rectTransform != null)
                guildianZoneViewFactory.Initialize(targetGameObject, guildianType, true);
            else
            {
                guildianZoneViewFactory.Initialize(targetGameObject, guildianType, false);
                // Each call on a world object adds another caster component.
                BlobShadowCaster blobShadowCaster = targetGameObject.AddComponent<BlobShadowCaster>();
                blobShadowCaster.ScaleX = SHADOW_SCALE_X;
                blobShadowCaster.ScaleZ = SHADOW_SCALE_Z;
                blobShadowCaster.LocalPosition = new Vector3(SHADOW_X_OFFSET, SHADOW_Y_OFFSET, SHADOW_Z_OFFSET);
                blobShadowCaster.LocalRotation = new Vector3(0, SHADOW_Y_ROTATION, 0);
            }
        }
    }
}
