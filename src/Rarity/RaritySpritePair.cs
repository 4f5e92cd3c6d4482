/*
 * Pairs a rarity with its sprite; Serializable so Unity stores both fields.
 */
using System;
using UnityEngine;

namespace Rarity
{
	[Serializable]
	public class RaritySpritePair
	{
		public RarityType RarityType;
		public Sprite Sprite;
	}
}
