/*
 * Card image and image effect settings for a buff, read by JsonUtility. ImageEffectSettings is a
 * comma-separated string that, once deserialized, is split into a color, scroll values and tile
 * values for each of two image effects. Any other shape leaves the white and zero defaults in
 * place. Clone copies both the raw string and the parsed values without re-parsing.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Inventory.Buffs
{
    [Serializable]
    public class BuffViewAssetsData : ISerializationCallbackReceiver
    {
        public string CardImageName;
        public string ImageEffectTextureName;
        public string ImageEffectSettings;

        //object model data

        public Color32 ImageEffect1ColorRGBA = (Color32)Color.white;
        public float ImageEffect1ScrollX;
        public float ImageEffect1ScrollY;
        public float ImageEffect1TileX;
        public float ImageEffect1TileY;

        public Color32 ImageEffect2ColorRGBA = (Color32)Color.white;
        public float ImageEffect2ScrollX;
        public float ImageEffect2ScrollY;
        public float ImageEffect2TileX;
        public float ImageEffect2TileY;

        public BuffViewAssetsData()
        {
            ParseImageEffectSettings();
        }

        /// <summary>
        /// Nothing is rebuilt before writing; the raw settings string and the parsed fields are
        /// serialized as they are.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            ParseImageEffectSettings();
        }

        private void ParseImageEffectSettings()
        {
            // JsonUtility assigns fields before OnAfterDeserialize runs; when ImageEffectSettings
            // is null, parsing returns early.
            string[] imageEffectSettingsArray = ImageEffectSettings == null ? null : ImageEffectSettings.Trim().Split(',');
            // Exactly 10 entries are required, five per effect in the order color, scroll X,
            // scroll Y, tile X, tile Y; a 9-entry string, for example, changes nothing.
            if(imageEffectSettingsArray == null || imageEffectSettingsArray.Length != 10)
            {
                return;
            }

            //get color
            ImageEffect1ColorRGBA = hexIntToColor32(imageEffectSettingsArray[0]);
            // With the invariant culture, decimals must use a dot. A malformed number throws
            // FormatException and keeps the fields already assigned from earlier entries.
            ImageEffect1ScrollX = float.Parse(imageEffectSettingsArray[1], CultureInfo.InvariantCulture);
            ImageEffect1ScrollY = float.Parse(imageEffectSettingsArray[2], CultureInfo.InvariantCulture);
            ImageEffect1TileX = float.Parse(imageEffectSettingsArray[3], CultureInfo.InvariantCulture);
            ImageEffect1TileY = float.Parse(imageEffectSettingsArray[4], CultureInfo.InvariantCulture);

            ImageEffect2ColorRGBA = hexIntToColor32(imageEffectSettingsArray[5]);
            ImageEffect2ScrollX = float.Parse(imageEffectSettingsArray[6], CultureInfo.InvariantCulture);
            ImageEffect2ScrollY = float.Parse(imageEffectSettingsArray[7], CultureInfo.InvariantCulture);
            ImageEffect2TileX = float.Parse(imageEffectSettingsArray[8], CultureInfo.InvariantCulture);
            ImageEffect2TileY = float.Parse(imageEffectSettingsArray[9], CultureInfo.InvariantCulture);
        }

        Color32 hexIntToColor32(string hexString)
        {
            // The hex is read as RRGGBBAA. "FF000080" parses to a negative int, yet the
            // shift-and-mask steps still give r 255, g 0, b 0, a 128. More than eight digits
            // throws OverflowException. A six-digit "FF0000" reads as r 0, g 255, b 0, a 0.
            int resultInt = int.Parse(hexString, NumberStyles.HexNumber);
            byte r = Convert.ToByte((resultInt >> 24) & 0xFF);
            byte g = Convert.ToByte((resultInt >> 16) & 0xFF);
            byte b = Convert.ToByte((resultInt >> 8) & 0xFF);
            byte a = Convert.ToByte(resultInt & 0xFF);
            return new Color32(r, g, b, a);
        }

        public BuffViewAssetsData Clone()
        {
            // The constructor's parse sees a null ImageEffectSettings, so the parsed fields are
            // copied below instead of being recomputed.
            BuffViewAssetsData clone = new BuffViewAssetsData();

            clone.CardImageName = CardImageName;
            clone.ImageEffectTextureName = ImageEffectTextureName;
            clone.ImageEffectSettings = ImageEffectSettings;

            clone.ImageEffect1ColorRGBA = ImageEffect1ColorRGBA;
            clone.ImageEffect1ScrollX = ImageEffect1ScrollX;
            clone.ImageEffect1ScrollY = ImageEffect1ScrollY;
            clone.ImageEffect1TileX = ImageEffect1TileX;
            clone.ImageEffect1TileY = ImageEffect1TileY;

            clone.ImageEffect2ColorRGBA = ImageEffect2ColorRGBA;
            clone.ImageEffect2ScrollX = ImageEffect2ScrollX;
            clone.ImageEffect2ScrollY = ImageEffect2ScrollY;
            clone.ImageEffect2TileX = ImageEffect2TileX;
            clone.ImageEffect2TileY = ImageEffect2TileY;

            return clone;
        }
    }
}
