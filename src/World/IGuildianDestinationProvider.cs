using UnityEngine;

namespace World
{
    /// <summary>
    /// This represents an object that can provide a destination for the guildian to go.
    /// </summary>
    public interface IGuildianDestinationProvider
    {
        /// <summary>
        /// Returns a world-space position the guildian should move towards.
        /// </summary>
        Vector3 GetGuildianDestination();
    }
}
