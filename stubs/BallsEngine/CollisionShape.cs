// Replacement for the missing engine's collision shapes (BallsEngine.Physics3D): the shapes the game
// builds, each turned into a Jitter2 shape when it is added to Physics3D.
using Microsoft.Xna.Framework;

namespace BallsEngine.Physics3D
{
    public abstract class CollisionShape
    {
        public RigidBody RigidBody;
        /// <summary>The categories this shape belongs to.</summary>
        public int CategoryFlags = -1;
        /// <summary>The categories this shape collides with.</summary>
        public int CollisionFlags = -1;

        internal abstract Jitter2.Collision.Shapes.RigidBodyShape CreateShape();

        /// <summary>
        /// The Jitter2 shape is made from the sizes when the shape is added, so nothing is kept here.
        /// </summary>
        public void CalculateInternals()
        {
        }
    }

    public class CollisionSphere : CollisionShape
    {
        public float Radius = 1f;

        internal override Jitter2.Collision.Shapes.RigidBodyShape CreateShape()
        {
            return new Jitter2.Collision.Shapes.SphereShape(Radius);
        }
    }

    public class CollisionBox : CollisionShape
    {
        /// <summary>Half the box's size on each axis.</summary>
        public Vector3 Extents = Vector3.One;

        internal override Jitter2.Collision.Shapes.RigidBodyShape CreateShape()
        {
            return new Jitter2.Collision.Shapes.BoxShape(RigidBody.ToJitter(Extents * 2));
        }
    }

    /// <summary>
    /// The ground: everything below y = 0.
    /// </summary>
    public class CollisionPlane
    {
    }

    /// <summary>
    /// A contact between two bodies; the second is null for the ground.
    /// </summary>
    public class Collision
    {
        public RigidBody[] RigidBodies;

        public Collision(RigidBody first, RigidBody second)
        {
            RigidBodies = new RigidBody[] { first, second };
        }
    }

    public interface ICollisionCallback
    {
        bool OnCollided(CollisionShape shape, CollisionPlane plane, Collision collision);
        bool OnCollided(CollisionShape x, CollisionShape y, Collision collision);
    }

    public static class MatrixExtension
    {
        public static Matrix CreateSolidSphereInertiaTensor(float mass, float radius)
        {
            float i = 0.4f * mass * radius * radius;
            return CreateDiagonal(i, i, i);
        }

        /// <param name="extents">Half sizes.</param>
        public static Matrix CreateSolidCuboidInertiaTensor(float mass, Vector3 extents)
        {
            Vector3 s = extents * 2;
            return CreateDiagonal(mass / 12f * (s.Y * s.Y + s.Z * s.Z), mass / 12f * (s.X * s.X + s.Z * s.Z), mass / 12f * (s.X * s.X + s.Y * s.Y));
        }

        static Matrix CreateDiagonal(float x, float y, float z)
        {
            Matrix m = Matrix.Identity;
            m.M11 = x;
            m.M22 = y;
            m.M33 = z;
            return m;
        }
    }
}
