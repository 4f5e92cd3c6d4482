/*
 * Loads the texture atlas for a Guildian type at a given ascension state from Resources and hands
 * it to the zone view factory. It throws if the texture is missing.
 */
using System;
using UnityEngine;
using Inventory.Guildians;
using World.Zones.Guildians;
using DIFramework;
namespace GuildianRuins.Commands
{
	public class UpdateGuildianTexAtlasCMD
	{
		private GuildianType guildianType;
		private int ascensionState;
		private GuildianZoneViewFactory guildianZoneViewFactory;
		public UpdateGuildianTexAtlasCMD(GuildianType guildianType, int ascensionState)
		{
			this.guildianType = guildianType;
			this.ascensionState = ascensionState;
			guildianZoneViewFactory = AppContext.Container.GetRegisteredInstance<GuildianZoneViewFactory>();
		}

		public void Execute()
		{
			// For a type named Foo at state 2, the path is "Guildians/Foo/FooTexAtlas2".
			string texAtlasPath = "Guildians/" + guildianType.ToString() + "/" + guildianType.ToString() + "TexAtlas" + ascensionState;
			Texture2D texture2D = Resources.Load<Texture2D>(texAtlasPath);
			if(texture2D == null)
			{
				// The factory is not touched when loading fails, so it keeps its previous atlas.
				throw new Exception("Couldn't load guildian text atlas at path: " + texAtlasPath);
			}
			guildianZoneViewFactory.SetAtlasTextureForGuildian(texture2D, guildianType);
		}
	}
}
