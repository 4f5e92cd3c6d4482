/*
 * Tracks one quest node in a zone: the quests it offers, its prerequisites, whether it is
 * unlocked, and which quest is currently running. Assigning CurrentQuestModel moves the
 * LevelChanged subscription to the new quest. It then raises QuestDestroyed with the old quest
 * when the value is null, or QuestAdded otherwise. Level changes of the current quest are relayed
 * as QuestLevelChanged and, at the top level, QuestLevelMaxed. Assigning
 * ZonePrestigeMultipliersSet pushes the new set into every offered quest. ParentZoneIndex is
 * parsed once from ParentZoneID, so the ID must be set before the index is read.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace World.Zones.Quests {
    [Serializable]
    public class QuestNodeModel {

        public const int MAX_QUEST_NODES_PER_ZONE = 256;

        #region Events

        public event Action<QuestModel> QuestDestroyed;
        public event Action<QuestNodeModel> QuestAdded;
        public event Action<QuestNodeModel, int> QuestLevelChanged;
        /// <summary>
        /// Raised when the current quest reaches MaxLevel - 1; with MaxLevel 10, reaching level 9
        /// raises it.
        /// </summary>
        public event Action<QuestNodeModel> QuestLevelMaxed;

        /// <summary>
        /// Raised only when the stored flag goes from false to true, so setting true twice raises
        /// it once.
        /// </summary>
        public event Action QuestNodeUnlocked;

        #endregion

        public QuestModel[] AvailableQuestModels;
        public QuestNodePrereqModel[] QuestNodePrereqModels;
        public string ParentZoneID;
        public int ZoneBasedIndex = -1;

        /// <summary>
        /// -1 marks the index as not yet parsed.
        /// </summary>
        private int parentZoneIndex = -1;
        private Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet;
        private bool unlocked;

        private QuestModel questModel;

        #region Getters/Setters

        public Prestige.PrestigeMultipliersSet ZonePrestigeMultipliersSet {
            get { return zonePrestigeMultipliersSet; }
            set {
                // Reassigning the same set returns early, so the quests are not re-leveled.
                if (value == zonePrestigeMultipliersSet) {
                    return;
                }

                zonePrestigeMultipliersSet = value;
                // Each quest keeps its own level and only its multipliers change;
                // AvailableQuestModels must be non-null here.
                for (int i = 0; i < AvailableQuestModels.Length; i++) {
                    AvailableQuestModels[i].SetLevelAndPrestigeMultipliersSet(AvailableQuestModels[i].Level, zonePrestigeMultipliersSet);
                }
            }
        }

        public int ParentZoneIndex {
            get {
                if (parentZoneIndex == -1) {
                    if (string.IsNullOrEmpty(ParentZoneID)) {
                        throw new Exception("ParentZoneID must be set before getting ParentZoneIndex.");
                    }
                    
                    // Removes "zone" and parses the rest, so "zone12" gives 12 while "zoneA"
                    // throws FormatException. The result is cached, so later edits to ParentZoneID
                    // are not seen.
                    parentZoneIndex = int.Parse(ParentZoneID.Replace("zone", string.Empty));
                }
                return parentZoneIndex;
            }
        }

        public bool Unlocked {
            get {
                // With no prerequisites the node reads as unlocked whatever the stored flag says,
                // though the setter still stores the flag and can raise QuestNodeUnlocked.
                if (QuestNodePrereqModels == null || QuestNodePrereqModels.Length == 0) {
                    return true;
                } else {
                    return unlocked;   
                }
            }
            set {
                bool prevUnlocked = unlocked;
                unlocked = value;

                if (!prevUnlocked && value && QuestNodeUnlocked != null) {
                    QuestNodeUnlocked();
                }
            }
        }

        public QuestModel CurrentQuestModel {
            get { return questModel; }
            set {
                if (value == questModel) {
                    return;
                }

                // Unsubscribe first so the replaced quest's level changes stop reaching this node.
                if (questModel != null) {
                    questModel.LevelChanged -= onQuestLevelChanged;
                }

                QuestModel prevModel = questModel;
                questModel = value;
                // Swapping one non-null quest for another raises only QuestAdded, not
                // QuestDestroyed.
                if (questModel == null) {
                    if (QuestDestroyed != null) {
                        QuestDestroyed(prevModel);
                    }
                } else {
                    questModel.LevelChanged += onQuestLevelChanged;
                    if (QuestAdded != null) {
                        QuestAdded(this);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Subscribed only on the current quest, so CurrentQuestModel is non-null when this runs.
        /// </summary>
        private void onQuestLevelChanged(int newLevel) {
            if (QuestLevelChanged != null) {
                QuestLevelChanged(this, newLevel);
            }

            if (newLevel == CurrentQuestModel.MaxLevel - 1 && QuestLevelMaxed != null) {
                QuestLevelMaxed(this);
            }
        }
        
    }

}
