/*
 * Six page identifiers, Overview through Locked, numbered implicitly from zero to five.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UI.WorldMap.ZoneDetails
{
    public enum ZoneDetailPages { Overview, Guildians, Prestige, NextZone, PrevZone, Locked }
}
