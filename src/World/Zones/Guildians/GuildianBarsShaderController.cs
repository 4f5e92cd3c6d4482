/*
 * Feeds per-guildian health and progress bars to the guildian shader through a 32x32 lookup
 * texture, one pixel per guildian. The constructor checks the material's shader, builds the
 * cleared texture, and binds it together with the RG mask texture. Each registered
 * GuildianBarsShaderView owns the pixel at its atlas animation's TextureLookupIndex. A view's
 * Updated event only raises a flag; Update, which the owner must call regularly, copies the pixel
 * data of dirty views and uploads the texture once. A view's Destroyed event unregisters it
 * automatically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace World.Zones.Guildians
{
    public class GuildianBarsShaderController
    {
        private const string BARS_SHADER_LOOKUP_TEX_PROP = "_BarsLookUpTex";
        private const string BARS_SHADER_MASK_TEX_PROP = "_BarsTextureMaskRG";

        private Texture2D lookupTexture;

        private List<GuildianBarsShaderView> allGuildianBarsShaderViews;
        private GuildianBarsShaderView[] pixelIndexToBarsShaderView;
        
        private Color32[] lookUpPixels;

        private bool isUpdateRequired;

        public GuildianBarsShaderController(Material animatedTextureAtlasShaderMaterial, Texture2D barsMaskTextureRG)
        {
            if (animatedTextureAtlasShaderMaterial.shader.name != "Guildian Shader 3D")
            {
                throw new Exception("Specified material must use shader: Guildian Shader 3D.  Found " + animatedTextureAtlasShaderMaterial.shader.name);
            }

            buildLookUpTexture();
            setupMaterial(animatedTextureAtlasShaderMaterial, barsMaskTextureRG);
        }

        private void buildLookUpTexture()
        {
            allGuildianBarsShaderViews = new List<GuildianBarsShaderView>();
            // The 1024 slots match the 32 x 32 texture, so a TextureLookupIndex must be between 0
            // and 1023 or the array access throws.
            pixelIndexToBarsShaderView = new GuildianBarsShaderView[1024];
            lookUpPixels = new Color32[1024];

            var clearColor = new Color32(0, 0, 0, 0);
            for (var i = 0; i < 1024; i++)
            {
                pixelIndexToBarsShaderView[i] = null;
                lookUpPixels[i] = clearColor;
            }

            lookupTexture = new Texture2D(32, 32, TextureFormat.ARGB32, false);
            lookupTexture.wrapMode = TextureWrapMode.Clamp;
            // Point filtering and clamping make each pixel sample as its exact stored value, with
            // no blending between neighbouring guildians.
            lookupTexture.filterMode = FilterMode.Point;
            lookupTexture.SetPixels32(lookUpPixels);
            lookupTexture.Apply();
        }

        private void setupMaterial(Material barsShaderMaterial, Texture2D barsMaskTextureRG)
        {
            barsShaderMaterial.SetTexture(BARS_SHADER_LOOKUP_TEX_PROP, lookupTexture);
            barsShaderMaterial.SetTexture(BARS_SHADER_MASK_TEX_PROP, barsMaskTextureRG);
        }

        public void RegisterBarsShaderView(GuildianBarsShaderView guildianBarsShaderView)
        {
            if (guildianBarsShaderView.IsRegistered)
            {
                throw new Exception("Specified GuildianBarsShaderView has already been registered with a GuildianBarsShaderController.");
            }

            if (!allGuildianBarsShaderViews.Contains(guildianBarsShaderView))
            {
                guildianBarsShaderView.Updated += onBarsShaderViewUpdated;
                // Subscribing to Destroyed lets the view unregister itself when its GameObject is
                // destroyed.
                guildianBarsShaderView.Destroyed += UnregisterBarsShaderView;

                guildianBarsShaderView.IsRegistered = true;

                allGuildianBarsShaderViews.Add(guildianBarsShaderView);

                var textureLookupIndex = guildianBarsShaderView.GuildianAnimator.TexAtlasAnimation.TextureLookupIndex;
                // Two views with the same TextureLookupIndex cannot both be registered; the second
                // one throws here.
                if (pixelIndexToBarsShaderView[textureLookupIndex] != null)
                {
                    throw new Exception("Couldn't find free look up index.");
                }

                pixelIndexToBarsShaderView[textureLookupIndex] = guildianBarsShaderView;

                // Setting IsDirty directly does not raise Updated, so the controller sets its own
                // flag and the next Update writes this view's pixel.
                guildianBarsShaderView.IsDirty = true;
                isUpdateRequired = true;
                return;
            }
            
            throw new Exception("GuildianBarsShaderView instance has already been registered.");
        }

        public void UnregisterBarsShaderView(GuildianBarsShaderView guildianBarsShaderView)
        {
            if (!guildianBarsShaderView.IsRegistered)
            {
                throw new Exception("Specified GuildianBarsShaderView has not been registered. Can't unregister.");
            }

            guildianBarsShaderView.Destroyed -= UnregisterBarsShaderView;

            if (!allGuildianBarsShaderViews.Contains(guildianBarsShaderView)) 
                return;
            
            guildianBarsShaderView.IsRegistered = false;

            allGuildianBarsShaderViews.Remove(guildianBarsShaderView);

            guildianBarsShaderView.Updated -= onBarsShaderViewUpdated;

            // Only the slot mapping is cleared; lookUpPixels keeps the last color written for that
            // index.
            pixelIndexToBarsShaderView[guildianBarsShaderView.GuildianAnimator.TexAtlasAnimation.TextureLookupIndex] = null;
        }

        private void onBarsShaderViewUpdated()
        {
            isUpdateRequired = true;
        }

        public void Update()
        {
            if (!isUpdateRequired)
                return;
            
            isUpdateRequired = false;

            // Every slot is scanned; empty slots are skipped.
            for (var i = 0; i < pixelIndexToBarsShaderView.Length; i++)
            {
                if (pixelIndexToBarsShaderView[i] == null || !pixelIndexToBarsShaderView[i].IsDirty) 
                    continue;
                
                lookUpPixels[i] = pixelIndexToBarsShaderView[i].ShaderPixelData;
                // Clearing IsDirty re-arms the view, whose setters raise Updated only when it
                // changes from clean to dirty.
                pixelIndexToBarsShaderView[i].IsDirty = false;
            }

            // The full 1024-pixel array is uploaded even when only one view changed.
            lookupTexture.SetPixels32(lookUpPixels);
            lookupTexture.Apply();
        }
    }
}
