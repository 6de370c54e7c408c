using BallsEngine.Physics3D;

namespace DodgeThis
{
    /// <summary>
    /// One of the four walls around the court.
    /// </summary>
    public class CollisionWall : CollisionBox
    {
    }
}
