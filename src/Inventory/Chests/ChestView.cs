/*
 * Empty MonoBehaviour that chest prefabs are loaded as; it requires a MeshRenderer.
 */
using UnityEngine;

namespace Inventory.Chests
{
    [RequireComponent(typeof(MeshRenderer))]
    public class ChestView : MonoBehaviour
    {

    }
}
