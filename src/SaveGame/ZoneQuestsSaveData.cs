/*
 * Converts quest node state for each zone to and from bytes, in the same layout as the guildhall
 * section. Byte 0 holds the zone count N, then N zone-index bytes, then N node-count bytes, then
 * variable-length QuestNodeSaveData records. When reading, the reader uses bytesConsumed to step
 * from one record to the next. When writing, FromWorldModel serializes every quest node of each
 * active zone in order.
 */
using System;
using System.Collections.Generic;

namespace SaveGame
{
	public class ZoneQuestsSaveData
	{
		public byte[] Bytes;

		public ZoneQuestsSaveData()
		{
		}

		public Dictionary<string, QuestNodeSaveData[]> GetQuestNodeSavesByZone()
		{
			if (Bytes == null)
			{
				// A default save has no quest bytes, so the result is empty rather than an error.
				return new Dictionary<string, QuestNodeSaveData[]>();
			}
			else 
			{
				int numZonesInSave = Bytes[0];

				byte[] zoneIndices = new byte[numZonesInSave];
				Array.Copy(Bytes, 1, zoneIndices, 0, zoneIndices.Length);

				byte[] numQuestNodesInZone = new byte[numZonesInSave];
				Array.Copy(Bytes, 1 + zoneIndices.Length, numQuestNodesInZone, 0, numQuestNodesInZone.Length);

				// The remaining bytes are all node records. Their lengths come only from
				// QuestNodeSaveData.FromBytes, so the counts must match how many records were
				// written.
				byte[] questNodeSaveBytes = new byte[Bytes.Length - (1 + zoneIndices.Length + numQuestNodesInZone.Length)];
				Array.Copy(Bytes, 1 + zoneIndices.Length + numQuestNodesInZone.Length, questNodeSaveBytes, 0, questNodeSaveBytes.Length);

				Dictionary<string, QuestNodeSaveData[]> result = new Dictionary<string, QuestNodeSaveData[]>();

				int questNodeBytesIndex = 0;
				for (int i = 0; i < numZonesInSave; i++)
				{
					// Keys are rebuilt as "zone" plus the stored index. A repeated index makes Add
					// throw.
					string zoneKey = "zone" + zoneIndices[i];
					int numQuestNodesForZone = numQuestNodesInZone[i];

					QuestNodeSaveData[] questNodeSaves = new QuestNodeSaveData[numQuestNodesForZone];
					result.Add(zoneKey, questNodeSaves);

					for (int j = 0; j < numQuestNodesForZone; j++)
					{
						int bytesConsumed;
						QuestNodeSaveData currentQuestNodeSave = QuestNodeSaveData.FromBytes(questNodeSaveBytes, questNodeBytesIndex, out bytesConsumed);

						questNodeSaves[j] = currentQuestNodeSave;

						questNodeBytesIndex += bytesConsumed;
					}
				}

				return result;
			}
		}

		public static ZoneQuestsSaveData FromWorldModel(World.WorldModel worldModel)
		{
			byte numZones = (byte)worldModel.ActiveZoneModels.Count;
			byte[] zoneIndices = new byte[numZones];
			byte[] numQuestNodesForZone = new byte[numZones];
			List<byte> questNodeBytes = new List<byte>();

			for (int i = 0; i < numZones; i++)
			{
				World.Zones.ZoneModel zoneModel = worldModel.ActiveZoneModels[i];

				var questNodeModels = zoneModel.AllQuestNodeModelsInZone;

				// An ID such as "zone4" is stored as 4. An ID that does not reduce to a number
				// from 0 to 255 makes byte.Parse throw.
				zoneIndices[i] = byte.Parse(zoneModel.ID.Replace("zone", string.Empty));
				// The count is stored as a single byte, so a zone with more than 255 quest nodes
				// wraps.
				numQuestNodesForZone[i] = (byte)questNodeModels.Count;

				for (int j = 0; j < questNodeModels.Count; j++)
				{
					World.Zones.Quests.QuestNodeModel questNodeModel = questNodeModels[j];

					QuestNodeSaveData questNodeSave = QuestNodeSaveData.FromQuestNodeModel(questNodeModel);
					byte[] questNodeByteArray = questNodeSave.GetBytes();

					for (int k = 0; k < questNodeByteArray.Length; k++)
					{
						questNodeBytes.Add(questNodeByteArray[k]);
					}
				}
			}

			byte[] zoneBytes = questNodeBytes.ToArray();

			int totalNumBytes = sizeof(byte) + zoneIndices.Length + numQuestNodesForZone.Length + questNodeBytes.Count;
			byte[] result = new byte[totalNumBytes];

			result[0] = numZones;
			Array.Copy(zoneIndices, 0, result, sizeof(byte), zoneIndices.Length);
			Array.Copy(numQuestNodesForZone, 0, result, sizeof(byte) + zoneIndices.Length, numQuestNodesForZone.Length);
			Array.Copy(zoneBytes, 0, result, sizeof(byte) + zoneIndices.Length + numQuestNodesForZone.Length, zoneBytes.Length);

			ZoneQuestsSaveData zoneQuestsSave = new ZoneQuestsSaveData();
			zoneQuestsSave.Bytes = result;
			return zoneQuestsSave;
		}
	}
}
