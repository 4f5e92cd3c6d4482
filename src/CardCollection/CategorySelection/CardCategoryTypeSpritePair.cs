/*
 * Internal serializable struct tying a card category to its active and inactive sprites.
 */
using System;
using UnityEngine;

namespace CardCollection.CategorySelection
{
    [Serializable]
    struct CardCategoryTypeSpritePair
    {
        public CardCategoryType CardCategoryType;
        public Sprite ActiveSprite;
        public Sprite InactiveSprite;
    }
}
