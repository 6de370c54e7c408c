// Replacement for the missing engine's physics (BallsEngine.Physics3D.Physics3D). The dynamics and the
// contact finding are Jitter2's; this maps the engine's bodies and shapes onto a Jitter2 World and
// reports each contact to the game's callback with the velocities the bodies met at.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Jitter2;
using Jitter2.Collision;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;

namespace BallsEngine.Physics3D
{
    public class Physics3D : INarrowPhaseFilter, IBroadPhaseFilter
    {
        /// <summary>
        /// The longest step: a full-charge throw (about 1250 units a second) moves about 5 units in it,
        /// less than a ball's radius, so it can't pass through a player's box or a wall.
        /// </summary>
        const float MaxStep = 1f / 240f;

        readonly World world = new World();
        readonly ICollisionCallback callback;
        readonly List<RigidBody> bodies = new List<RigidBody>();
        readonly CollisionPlane ground = new CollisionPlane();

        public Physics3D(Game game, ICollisionCallback callback)
        {
            this.callback = callback;
            world.Gravity = JVector.Zero;
            world.AllowDeactivation = false;
            world.NarrowPhaseFilter = this;
            world.BroadPhaseFilter = this;

            Jitter2.Dynamics.RigidBody floor = world.CreateRigidBody();
            floor.AddShape(new BoxShape(100000f, 100f, 100000f));
            floor.Position = new JVector(0, -50f, 0);
            floor.MotionType = MotionType.Static;
            floor.Tag = ground;
        }

        public void AddGeometry(CollisionShape shape)
        {
            RigidBody body = shape.RigidBody;
            body.Body = world.CreateRigidBody();
            body.Body.AddShape(shape.CreateShape());
            body.Body.Tag = shape;
            body.HandOnFirst();
            bodies.Add(body);
        }

        /// <summary>
        /// A fixed wall: a box of the given half sizes at position. Its normal is the side it faces.
        /// </summary>
        public void SetupWallBox(CollisionBox wall, Vector3 position, Vector3 normal, Vector3 halfExtents)
        {
            wall.RigidBody = new RigidBody(null);
            wall.RigidBody.Position = position;
            wall.Extents = halfExtents;
            AddGeometry(wall);
        }

        /// <summary>
        /// Steps the world by the elapsed time, in steps no longer than MaxStep.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (elapsed <= 0f)
                return;
            int steps = (int)Math.Ceiling(elapsed / MaxStep);
            float step = elapsed / steps;

            foreach (RigidBody body in bodies)
                body.HandOn(step);
            for (int i = 0; i < steps; i++)
            {
                foreach (RigidBody body in bodies)
                {
                    if (body.Moving)
                        body.Body.Velocity += RigidBody.ToJitter(body.Acceleration * step);
                }
                world.Step(step, false);
            }
            foreach (RigidBody body in bodies)
                body.TakeBack();
        }

        /// <summary>
        /// Disabled bodies and shapes whose categories don't meet never collide.
        /// </summary>
        public bool Filter(IDynamicTreeProxy proxyA, IDynamicTreeProxy proxyB)
        {
            CollisionShape a = (proxyA as RigidBodyShape)?.RigidBody.Tag as CollisionShape;
            CollisionShape b = (proxyB as RigidBodyShape)?.RigidBody.Tag as CollisionShape;
            if (a == null || b == null)
                return true;
            return a.RigidBody.Enabled && b.RigidBody.Enabled &&
                (a.CategoryFlags & b.CollisionFlags) != 0 && (b.CategoryFlags & a.CollisionFlags) != 0;
        }

        /// <summary>
        /// Called during the step for each contact found, before it is solved, so the velocities handed
        /// to the callback are those the bodies met at.
        /// </summary>
        public bool Filter(RigidBodyShape shapeA, RigidBodyShape shapeB, ref JVector pointA, ref JVector pointB,
            ref JVector normal, ref float penetration)
        {
            object a = shapeA.RigidBody.Tag;
            object b = shapeB.RigidBody.Tag;
            if (a is CollisionPlane)
            {
                object swap = a;
                a = b;
                b = swap;
            }
            CollisionShape x = a as CollisionShape;
            if (x == null)
                return true;
            x.RigidBody.Velocity = RigidBody.FromJitter(x.RigidBody.Body.Velocity);
            if (b is CollisionShape y)
            {
                y.RigidBody.Velocity = RigidBody.FromJitter(y.RigidBody.Body.Velocity);
                callback.OnCollided(x, y, new Collision(x.RigidBody, y.RigidBody));
            }
            else
            {
                callback.OnCollided(x, (CollisionPlane)b, new Collision(x.RigidBody, null));
            }
            return true;
        }
    }
}
