/*
 * Serializable prerequisite linking a quest node view to a zero-based minimum level.
 */
using System;
using UnityEngine;

namespace World.Zones.Quests
{
  [Serializable]
  public struct QuestNodePrerequisite
  {
    public QuestNodeZoneView QuestNodeZoneView;
    public int ZeroBasedMinLevel;
  }
}
