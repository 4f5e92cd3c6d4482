/*
 * Converts guildhall state for each zone to and from bytes. The layout is: byte 0 holds the zone
 * count N, then N zone-index bytes, then N guildhall-count bytes, then variable-length guildhall
 * records in zone order. GuildhallSaveData.FromBytes reports each record's length through
 * bytesConsumed, and that length is used to step to the next record. GetNumBytes walks the same
 * records without keeping them, to measure the section inside a larger save.
 */
using System;
using System.Collections.Generic;

namespace SaveGame
{
	public class ZoneGuildhallsSaveData
	{
		/// <summary>
		/// Returned whenever Bytes is null. Every caller gets this same shared instance, so changes
		/// to it carry over to later calls.
		/// </summary>
		public static readonly Dictionary<string, GuildhallSaveData[]> DEFAULT_SAVE = new Dictionary<string, GuildhallSaveData[]>()
		{
			{"zone" + 0, new GuildhallSaveData[]
				{
					new GuildhallSaveData(0, Inventory.Guildians.GuildianType.Explorer, 1, 10)
				}
			},
		};

		public byte[] Bytes;

		public ZoneGuildhallsSaveData()
		{
		}

		/// <summary>
		/// Rebuilds keys as "zone" plus the index; for example, index 3 gives "zone3". A repeated
		/// zone index makes Add throw.
		/// </summary>
		public Dictionary<string, GuildhallSaveData[]> GetZoneQuestsFromBytes()
		{
			if (Bytes == null)
			{
				return DEFAULT_SAVE;
			}

			int numZonesInSave = Bytes[0];

			byte[] zoneIndices = new byte[numZonesInSave];
			Array.Copy(Bytes, 1, zoneIndices, 0, zoneIndices.Length);

			byte[] numGuildhallsInZone = new byte[numZonesInSave];
			Array.Copy(Bytes, 1 + zoneIndices.Length, numGuildhallsInZone, 0, numGuildhallsInZone.Length);

			// Takes every byte after the headers, including any trailing prestige bytes from a
			// full save. The per-zone counts stop reading before those bytes.
			byte[] guildhallBytes = new byte[Bytes.Length - (1 + zoneIndices.Length + numGuildhallsInZone.Length)];
			Array.Copy(Bytes, 1 + zoneIndices.Length + numGuildhallsInZone.Length, guildhallBytes, 0, guildhallBytes.Length);

			Dictionary<string, GuildhallSaveData[]> result = new Dictionary<string, GuildhallSaveData[]>();

			int guildhallBytesIndex = 0;
			for (int i = 0; i < numZonesInSave; i++)
			{
				string zoneKey = "zone" + zoneIndices[i];
				int numGuildhallsForZone = numGuildhallsInZone[i];

				GuildhallSaveData[] guildhallSaves = new GuildhallSaveData[numGuildhallsForZone];
				result.Add(zoneKey, guildhallSaves);

				for (int j = 0; j < numGuildhallsForZone; j++)
				{
					int bytesConsumed;
					GuildhallSaveData currentGuildhallSave = GuildhallSaveData.FromBytes(guildhallBytes, guildhallBytesIndex, out bytesConsumed);

					guildhallSaves[j] = currentGuildhallSave;

					guildhallBytesIndex += bytesConsumed;
				}
			}

			return result;
		}

		/// <summary>
		/// Measures only the guildhall records that the counts describe, so SaveGameData can find
		/// where the prestige bytes start. Unlike the reader above, it has no check for null Bytes.
		/// </summary>
		public int GetNumBytes()
		{
			int numZonesInSave = Bytes[0];

			byte[] zoneIndices = new byte[numZonesInSave];
			Array.Copy(Bytes, 1, zoneIndices, 0, zoneIndices.Length);

			byte[] numGuildhallsInZone = new byte[numZonesInSave];
			Array.Copy(Bytes, 1 + zoneIndices.Length, numGuildhallsInZone, 0, numGuildhallsInZone.Length);

			byte[] guildhallBytes = new byte[Bytes.Length - (1 + zoneIndices.Length + numGuildhallsInZone.Length)];
			Array.Copy(Bytes, 1 + zoneIndices.Length + numGuildhallsInZone.Length, guildhallBytes, 0, guildhallBytes.Length);

			int guildhallBytesIndex = 0;

			for (int i = 0; i < numZonesInSave; i++)
			{
				int numGuildhallsForZone = numGuildhallsInZone[i];
				for (int j = 0; j < numGuildhallsForZone; j++)
				{
					int bytesConsumed;
					GuildhallSaveData.FromBytes(guildhallBytes, guildhallBytesIndex, out bytesConsumed);
					guildhallBytesIndex += bytesConsumed;
				}
			}

			// Example: two zones whose records total 11 bytes gives 1 + 2 + 2 + 11 = 16.
			return 1 + zoneIndices.Length + numGuildhallsInZone.Length + guildhallBytesIndex;
		}

		public static ZoneGuildhallsSaveData FromWorldModel(World.WorldModel worldModel)
		{
			// Zone counts and guildhall counts are stored as single bytes, so values above 255
			// wrap.
			byte numZones = (byte)worldModel.ActiveZoneModels.Count;
			byte[] zoneIndices = new byte[numZones];
			byte[] numGuildhallsForZone = new byte[numZones];
			List<byte> guildhallBytes = new List<byte>();

			for (int i = 0; i < numZones; i++)
			{
				World.Zones.ZoneModel zoneModel = worldModel.ActiveZoneModels[i];
				// An ID such as "zone12" is stored as 12. byte.Parse throws if what remains after
				// removing "zone" is not a number from 0 to 255.
				zoneIndices[i] = byte.Parse(zoneModel.ID.Replace("zone", string.Empty));

				var cityModels = zoneModel.CityModels;

				numGuildhallsForZone[i] = 0;

				for (int j = 0; j < cityModels.Length; j++)
				{
					var cityModel = cityModels[j];
					// The count is the total across all cities in the zone. The records that
					// follow are written in city order.
					numGuildhallsForZone[i] += (byte)cityModel.GuildhallModels.Length;

					for (int k = 0; k < cityModel.GuildhallModels.Length; k++)
					{
						GuildhallSaveData guildhallSave = GuildhallSaveData.FromGuildhallModel(cityModel.GuildhallModels[k], cityModel.ZoneBasedIndex);
						byte[] guildhallByteArray = guildhallSave.GetBytes();

						for (int l = 0; l < guildhallByteArray.Length; l++)
						{
							guildhallBytes.Add(guildhallByteArray[l]);
						}
					}
				}
			}

			byte[] zoneBytes = guildhallBytes.ToArray();

			int totalNumBytes = sizeof(byte) + zoneIndices.Length + numGuildhallsForZone.Length + guildhallBytes.Count;
			byte[] result = new byte[totalNumBytes];

			result[0] = numZones;
			Array.Copy(zoneIndices, 0, result, sizeof(byte), zoneIndices.Length);
			Array.Copy(numGuildhallsForZone, 0, result, sizeof(byte) + zoneIndices.Length, numGuildhallsForZone.Length);
			Array.Copy(zoneBytes, 0, result, sizeof(byte) + zoneIndices.Length + numGuildhallsForZone.Length, zoneBytes.Length);

			ZoneGuildhallsSaveData zoneGuildhallSave = new ZoneGuildhallsSaveData();
			zoneGuildhallSave.Bytes = result;

			return zoneGuildhallSave;
		}
	}
}
