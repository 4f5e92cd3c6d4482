/*
 * Serializable pairing of a rarity type with a sprite.
 */
using System;
using UnityEngine;

namespace CardCollection.CardSelection
{
    [Serializable]
    public struct RarityBGSprite
    {
        public Rarity.RarityType RarityType;
        public Sprite Sprite;
    }
}
