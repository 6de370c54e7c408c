using System;
using Microsoft.Xna.Framework;
using BallsEngine.GameObjects3D;
using BallsEngine.Physics3D;

namespace DodgeThis
{
    /// <summary>
    /// The dodgeball.  Extends the 3D object to more easily 
    /// manage the dodgeball and move it in an intelligent manner.
    /// </summary>
    public class Dodgeball : Object3D
    {
        #region Private Members

        /// <summary>
        /// The collision sphere with which we collide!
        /// </summary>
        CollisionDodgeBall collisionSphere;

        /// <summary>
        /// The time that the ball has been thrown without hitting anything.
        /// </summary>
        TimeSpan timeLive;

        /// <summary>
        /// True if the ball has been thrown, false if it exists in a human's hand!
        /// </summary>
        bool live;

        #endregion

        #region Public Members

        /// <summary>
        /// The player who is carrying it, in case it is within a player's hand.
        /// </summary>
        public Player CarriedBy;

        /// <summary>
        /// The player who last held the ball and set it into play.
        /// </summary>
        public Player LastThrownBy;

        /// <summary>
        /// Keeps track of whether or not the ball is traversing at constant velocity in
        /// a straight line.
        /// </summary>
        public bool Live
        {
            get { return live; }
            // Setting true restarts the flight timer at zero. Setting false keeps the last value,
            // so TimeLive still reads the previous flight's length until the next throw.
            set
            {
                if (value)
                {
                    timeLive = TimeSpan.Zero;
                }
                live = value;
            }
        }

        /// <summary>
        /// Determines how long the ball has been live.
        /// </summary>
        public TimeSpan TimeLive
        {
            get { return timeLive; }
        }

        /// <summary>
        /// The collision sphere with which we collide!
        /// </summary>
        public CollisionSphere CollisionSphere
        {
            get { return collisionSphere; }
        }

        #endregion


        #region Methods
        /// <summary>
        /// Initializes the ball to some position and inside the generic pawn constructor.
        /// No initial velocity, rotation, scaling, or forces are present upon creation,
        /// but the physics-based object is created to go alongside it.  The flags are
        /// set to now update with frame and include collisions.  Friction and restitution
        /// are initialized to not very bouncy.
        /// </summary>
        /// <param name="initPos"></param>
        public Dodgeball(Vector3 initPos)
            : base(@"ball", initPos)
        {
            //add a collision sphere to this item:
            collisionSphere = new CollisionDodgeBall();
            collisionSphere.Owner = this;
            collisionSphere.RigidBody = new RigidBody(null);
            // This radius matches the 4-unit offset in Update that moves the graphics origin from
            // the sphere's centre to its base. Change both together.
            collisionSphere.Radius = 4;
            collisionSphere.RigidBody.Position = position;
            collisionSphere.RigidBody.SetMass(8.0f);
            // Reads Mass and Radius, so it must come after SetMass and the Radius assignment.
            collisionSphere.RigidBody.SetInertiaTensor(MatrixExtension.CreateSolidSphereInertiaTensor(collisionSphere.RigidBody.Mass, collisionSphere.Radius));
            collisionSphere.RigidBody.Friction = 1.0f;
            collisionSphere.RigidBody.Restitution = .8f;
            collisionSphere.RigidBody.LinearDamping = 0.9f;
            collisionSphere.RigidBody.AngularDamping = 0f;
            collisionSphere.RigidBody.Flags = RigidBodyFlags.Active;
            collisionSphere.CategoryFlags = 1;
            collisionSphere.CollisionFlags = 1;

            // Constant downward acceleration of -1.5 * 256 = -384 units per second squared, acting
            // as gravity.
            collisionSphere.RigidBody.Acceleration = new Vector3(0, -1.5f * 256, 0f);
            collisionSphere.RigidBody.SetEnabled(true);
            // Derived data is computed only after every property above is set, so it reflects the
            // final values.
            collisionSphere.CalculateInternals();
            collisionSphere.RigidBody.CalculateDerivedData();
        }


        /// <summary>
        /// Uses the physics coordinates of the object (x,y,z) and the rotation
        /// (tilts along three axes) to determine the position and rotation that the
        /// graphics engine should use.  The physics engine uses an origin at the center
        /// of the ball.  the graphics engine uses a center at its base.  The same
        /// is true with the rotation, which also must be translated between coordinate
        /// spaces.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {

            // if the player is carrying it, don't let gravity or scripts act on it.
            if (CarriedBy == null)
            {
                //set it equal to the rigidBody
                position = collisionSphere.RigidBody.Position - new Vector3(0, 4, 0);
                // Rotation X, Y and Z are copied straight into yaw, pitch and roll, in that order.
                yaw = collisionSphere.RigidBody.Rotation.X;
                pitch = collisionSphere.RigidBody.Rotation.Y;
                roll = collisionSphere.RigidBody.Rotation.Z;
            }
            else
            {
                // temporarily stop interaction with the collisionsphere.
                // reactivate before it is freed in the future.
                collisionSphere.RigidBody.SetEnabled(false);
            }

            if (live)
            {
                // TimeLive counts the game's elapsed time while the ball is live.
                timeLive += gameTime.ElapsedGameTime;
            }
            base.Update(gameTime);
            
        }

        /// <summary>
        /// Physics-aware function that cancels the movement of the
        /// ball and positions it at a new location, for rarely used
        /// teleporting purposes.
        /// </summary>
        /// <param name="newLocation"></param>
        public void MoveBall(Vector3 newLocation)
        {
            // While nobody carries the ball, the next Update overwrites this with the body
            // position minus 4 on Y.
            position = newLocation;
            collisionSphere.RigidBody.SetEnabled(false);
            collisionSphere.RigidBody.Position = newLocation;
            // Clear all forces to stop movement.
            collisionSphere.RigidBody.ClearForces();
            // Also set the velocity to zero.
            collisionSphere.RigidBody.Velocity = Vector3.Zero;

            // The body is switched back on at its new place.
            collisionSphere.RigidBody.SetEnabled(true);
        }
        #endregion
    }
}
