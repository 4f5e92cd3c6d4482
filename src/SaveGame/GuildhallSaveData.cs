/*
 * A guildhall's saved state as four fields with a fixed four-byte encoding. FromGuildhallModel
 * captures a model, GetBytes writes one byte per field in field order, and FromBytes reads the
 * same four bytes back. FromBytes reports how many bytes it consumed so callers can advance
 * through a shared buffer.
 */
using Inventory.Guildians;
using UnityEngine;

namespace SaveGame
{
	public struct GuildhallSaveData
	{	
		public int CityIndex;
		public GuildianType GuildianType;
		public int Capacity;
		public int SpawnTurns;

		public GuildhallSaveData(int cityIndex, GuildianType guildianType, int capacity, int spawnTurns)
		{
			this.CityIndex = cityIndex;
			this.GuildianType = guildianType;
			this.Capacity = capacity;
			this.SpawnTurns = spawnTurns;
		}

		public byte[] GetBytes()
		{
			// The type is stored plus one so the -1 used for an empty guildhall becomes byte 0.
			// Each field must lie in 0-255 to survive the byte casts.
			int guildianTypeIndex = (int)GuildianType + 1;
			
			byte[] bytes = new byte[] {(byte) CityIndex, (byte) guildianTypeIndex, (byte) Capacity, (byte) SpawnTurns};
            return bytes;
		}

		public static GuildhallSaveData FromGuildhallModel(World.Zones.Guildhalls.GuildhallModel guildhallModel, int parentCityZoneBasedIndex)
		{
			GuildhallSaveData guildhallSaveData = new GuildhallSaveData();
            guildhallSaveData.CityIndex = parentCityZoneBasedIndex;
			// -1 marks a guildhall with no guildian item.
			guildhallSaveData.GuildianType = guildhallModel.GuildianItemModel != null ? guildhallModel.GuildianItemModel.GuildianType : (GuildianType)(-1);
			guildhallSaveData.Capacity = guildhallModel.CurrentCapacity;
			guildhallSaveData.SpawnTurns = guildhallModel.SpawnTurns;
            return guildhallSaveData;
		}

		public static GuildhallSaveData FromBytes(byte[] bytes, int startIndex, out int numBytesRead)
		{
			GuildhallSaveData guildhallSaveData = new GuildhallSaveData();

			guildhallSaveData.CityIndex = bytes[startIndex];
			// Undoes the +1 from GetBytes, so byte 0 reads back as -1.
			guildhallSaveData.GuildianType = (GuildianType) (bytes[startIndex + 1] - 1);
			guildhallSaveData.Capacity = bytes[startIndex + 2];
			guildhallSaveData.SpawnTurns = bytes[startIndex + 3];
			numBytesRead = 4;
			
			return guildhallSaveData;
		}
	}
}
