/*
 * Guildian animation states Idle, Walk, Attack and Explore, valued zero to three.
 */
namespace World.Zones.Guildians
{
    public enum GuildianAnimation
    {
        Idle,
        Walk,
        Attack,
        Explore,
    }
}
