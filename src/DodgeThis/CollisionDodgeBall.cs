using BallsEngine.Physics3D;

namespace DodgeThis
{
    /// <summary>
    /// A ball's collision sphere, which knows its ball.
    /// </summary>
    public class CollisionDodgeBall : CollisionSphere
    {
        public Dodgeball Owner;
    }
}
