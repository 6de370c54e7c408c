// Replacement for the missing engine's rigid body (BallsEngine.Physics3D.RigidBody). It keeps the
// state the game reads and writes; Physics3D hands it to a Jitter2 body for each step and reads it back.
using System;
using Microsoft.Xna.Framework;
using Jitter2.Dynamics;
using Jitter2.LinearMath;

namespace BallsEngine.Physics3D
{
    [Flags]
    public enum RigidBodyFlags
    {
        /// <summary>Placed by the game each frame; pushes moving bodies but is not moved by them.</summary>
        None = 0,
        /// <summary>Moved by the physics.</summary>
        Active = 1
    }

    public class RigidBody
    {
        public Vector3 Position;
        public Vector3 Velocity;
        /// <summary>Constant acceleration added every step (the ball's own gravity).</summary>
        public Vector3 Acceleration;
        public Quaternion Orientation = Quaternion.Identity;
        /// <summary>Angular velocity, in radians a second about each axis.</summary>
        public Vector3 Rotation;
        public float Friction;
        public float Restitution;
        /// <summary>The share of linear velocity kept after one second.</summary>
        public float LinearDamping = 1f;
        /// <summary>The share of angular velocity kept after one second.</summary>
        public float AngularDamping = 1f;
        public RigidBodyFlags Flags;

        Matrix inertiaTensor = Matrix.Identity;
        bool enabled = true;

        internal Jitter2.Dynamics.RigidBody Body;
        Vector3 handedPosition;
        Quaternion handedOrientation;

        /// <param name="owner">The engine's owner slot; the game always passes null.</param>
        public RigidBody(object owner)
        {
            Mass = 1f;
        }

        public float Mass { get; private set; }
        internal bool Enabled { get { return enabled; } }
        internal bool Moving { get { return enabled && (Flags & RigidBodyFlags.Active) != 0; } }

        public void SetMass(float mass)
        {
            Mass = mass;
        }

        public void SetInertiaTensor(Matrix tensor)
        {
            inertiaTensor = tensor;
        }

        /// <summary>
        /// A disabled body neither moves nor collides.
        /// </summary>
        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        /// <summary>
        /// No force is kept between steps here (gravity is Acceleration and impulses change Velocity at
        /// once), so there is nothing to clear.
        /// </summary>
        public void ClearForces()
        {
        }

        public void ApplyForceImpulse(Vector3 impulse)
        {
            Velocity += impulse / Mass;
        }

        public void CalculateDerivedData()
        {
            Orientation.Normalize();
        }

        /// <summary>
        /// Gives the Jitter2 body this body's state before a step. Position and orientation are handed
        /// on only when the game changed them, since moving a Jitter2 body discards its contacts.
        /// </summary>
        internal void HandOn(float step)
        {
            MotionType motion = !enabled ? MotionType.Static : Moving ? MotionType.Dynamic : MotionType.Kinematic;
            if (Body.MotionType != motion)
                Body.MotionType = motion;
            if (Position != handedPosition)
                Body.Position = ToJitter(Position);
            if (Orientation != handedOrientation)
                Body.Orientation = new JQuaternion(Orientation.X, Orientation.Y, Orientation.Z, Orientation.W);
            Body.Friction = Friction;
            Body.Restitution = Microsoft.Xna.Framework.MathHelper.Clamp(Restitution, 0f, 1f);
            Body.Damping = (1f - (float)Math.Pow(LinearDamping, step), 1f - (float)Math.Pow(AngularDamping, step));
            if (Moving)
            {
                Body.Velocity = ToJitter(Velocity);
                Body.AngularVelocity = ToJitter(Rotation);
            }
        }

        /// <summary>
        /// Reads the Jitter2 body's state back after a step.
        /// </summary>
        internal void TakeBack()
        {
            if (!Moving)
                return;
            Position = handedPosition = FromJitter(Body.Position);
            Velocity = FromJitter(Body.Velocity);
            Rotation = FromJitter(Body.AngularVelocity);
            JQuaternion q = Body.Orientation;
            Orientation = handedOrientation = new Quaternion(q.X, q.Y, q.Z, q.W);
        }

        /// <summary>
        /// Gives a new Jitter2 body this body's place, mass and inertia.
        /// </summary>
        internal void HandOnFirst()
        {
            Body.Position = ToJitter(Position);
            Body.SetMassInertia(JSymmetricMatrix.CreateScale(inertiaTensor.M11, inertiaTensor.M22, inertiaTensor.M33), Mass, false);
            handedPosition = Position;
            handedOrientation = Orientation;
        }

        internal static JVector ToJitter(Vector3 v)
        {
            return new JVector(v.X, v.Y, v.Z);
        }

        internal static Vector3 FromJitter(JVector v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }
    }
}
