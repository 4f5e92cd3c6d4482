/*
 * Enemy animation states Spawn, Idle, Attack and Death, valued zero to three.
 */
namespace World.Zones.Enemies
{
    public enum EnemyAnimation
    {
        Spawn,
        Idle,
        Attack,
        Death,
    }
}
