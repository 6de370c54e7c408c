using BallsEngine.Physics3D;

namespace DodgeThis
{
    /// <summary>
    /// A player's collision box, which knows its player.
    /// </summary>
    public class CollisionPlayer : CollisionBox
    {
        public Player Owner;
    }
}
