/*
 * Holds the Resources folder prefix for UI view prefabs.
 */
using UnityEngine;

namespace UI
{
    public class UIPrefabConstants
    {
        public const string UI_PREFAB_RESOURCES_PATH = "UIViewPrefabs/";
    }
}
