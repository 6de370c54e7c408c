using System.Collections.Generic;

using BallsEngine.Physics3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DodgeThis
{
    /// <summary>
    /// Collects each contacting pair once per frame into CollisionsSinceLastUpdate.
    /// </summary>
    public class CollisionHandler : ICollisionCallback
    {
        /// <summary>
        /// Static, and reset to 100 by every new handler. It is compared against velocity length.
        /// </summary>
        public static int cutoffVelocity; //The boundry which below will be ignored. This will occur in many cases as the objects come to rest
        /// <summary>
        /// For the handler these properties must be public as they will be accessed
        /// </summary>
        public List<GameCollision> CollisionsSinceLastUpdate;
        /// <summary>
        /// Pairs already seen since the last Update, used to drop repeated callbacks for the same
        /// contact.
        /// </summary>
        private List<Collision> collisionsAlreadyHandled;


        public CollisionHandler()
        {
            cutoffVelocity = 100;
            // Initialize members
            CollisionsSinceLastUpdate = new List<GameCollision>();
            collisionsAlreadyHandled = new List<Collision>();
        }

        /// <summary>
        /// update the collisions, clearing out arrays.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Both lists are emptied here, so readers must take CollisionsSinceLastUpdate before
            // this runs.
            collisionsAlreadyHandled.Clear();
            CollisionsSinceLastUpdate.Clear();

        }
        /// <summary>
        /// These methods are called when there is a Collision with the collision handler asscoiated.
        /// Otherwise, no method will be called because there were no collisions. This is NOT an 
        /// abstract Collision Handler, its deisgned to handle a player and dodgeball, not two arbitrary
        /// objects
        /// </summary>

        public bool OnCollided(CollisionShape shape, CollisionPlane plane, Collision collision)
        {
            //if the relative velocity is too low, dont actually process a collision
            if (shape.RigidBody.Velocity.Length() < cutoffVelocity)
            {
                // Slow contacts are neither recorded nor marked handled, so a faster callback for
                // the same pair later in the frame can still be recorded.
                return true;
            }
            // Check to see what the datatype is / if the data type is a player or an obj / wall
            // Also do this for typeA to find out which element of the collision the callback is hitting
            GameCollision toReturn = new GameCollision();

            // Plane contacts always count as ARENAFACE (the floor), so only the shape's type decides
            // whether the contact is kept.
            toReturn.B = OBJTYPE.ARENAFACE;
            if (shape is CollisionDodgeBall)
            {
                CollisionDodgeBall cdb= shape as CollisionDodgeBall;
                toReturn.A = OBJTYPE.DODGEBALL;
                toReturn.A_Owner = cdb.Owner;
            }
            else if (shape is CollisionPlayer)
            {
                CollisionPlayer cp = shape as CollisionPlayer;
                toReturn.A = OBJTYPE.PLAYER;
                toReturn.A_Owner = cp.Owner;
            }
            else
                toReturn.A = OBJTYPE.IGNORED;
            // Ignored pairs are also marked handled, so each pair is considered only once per
            // frame.
            if (!AlreadyProcessed(collision))
            {
                if (toReturn.A != OBJTYPE.IGNORED && toReturn.B != OBJTYPE.IGNORED) //ignore collisions of stuff not in this version
                    CollisionsSinceLastUpdate.Add(toReturn);
                //Physics engine calls event multiple times. 
                collisionsAlreadyHandled.Add(collision);
            }

            return true;
        }



        public bool OnCollided(CollisionShape x, CollisionShape y, Collision collision)
        {
            //if the relative velocity is too low, dont actually process a collision
            if (!(x is CollisionPlayer) && !(y is CollisionPlayer) && x.RigidBody.Velocity.Length() < cutoffVelocity && y.RigidBody.Velocity.Length() < cutoffVelocity)
            {
                return true;
            }
            // Check to see what the datatype is / if the data type is a player or an obj / wall
            // Also do this for typeA to find out which element of the collision the callback is hitting
            GameCollision toReturn = new GameCollision();
            // x fills A and y fills B, in whatever order the engine passes them, so readers must
            // check both sides.
            if (x is CollisionDodgeBall)
            {
                CollisionDodgeBall cdb= x as CollisionDodgeBall;
                toReturn.A = OBJTYPE.DODGEBALL;
                toReturn.A_Owner = cdb.Owner;
            }
            else if (x is CollisionPlayer)
            {
                CollisionPlayer cp = x as CollisionPlayer;
                toReturn.A = OBJTYPE.PLAYER;
                toReturn.A_Owner = cp.Owner;
            }
            else if (x is CollisionWall)
                toReturn.A = OBJTYPE.WALL;
            else
                toReturn.A = OBJTYPE.IGNORED;
            if (y is CollisionDodgeBall)
            {
                CollisionDodgeBall cdb = y as CollisionDodgeBall;
                toReturn.B = OBJTYPE.DODGEBALL;
                toReturn.B_Owner = cdb.Owner;
            }
            else if (y is CollisionPlayer)
            {
                CollisionPlayer cp = y as CollisionPlayer;
                toReturn.B = OBJTYPE.PLAYER;
                toReturn.B_Owner = cp.Owner;
            }
            else if (y is CollisionWall)
                toReturn.B = OBJTYPE.WALL;
            else
                toReturn.B = OBJTYPE.IGNORED;
            //if we havent checked this for this frame, add it
            if (!AlreadyProcessed(collision))
            {
                if (toReturn.A != OBJTYPE.IGNORED && toReturn.B != OBJTYPE.IGNORED) //ignore collisions of stuff not in this version
                    CollisionsSinceLastUpdate.Add(toReturn);
                //Physics engine calls event multiple times. 
                collisionsAlreadyHandled.Add(collision);
            }
            return true;
        }

        /// <summary>
        /// Matches a pair in either order by comparing references with ==. Each check scans
        /// everything handled this frame.
        /// </summary>
        public bool AlreadyProcessed(Collision toCheck)
        {
            RigidBody testRB1 = toCheck.RigidBodies[0];
            RigidBody testRB2 = toCheck.RigidBodies[1];

            foreach (Collision col in collisionsAlreadyHandled)
            {
                RigidBody colRB1 = col.RigidBodies[0];
                RigidBody colRB2 = col.RigidBodies[1];
                if ((colRB1 == testRB1 && colRB2 == testRB2) || (colRB1 == testRB2 && colRB2 == testRB1))
                    return true;
            }

            return false;
        }
    }
}
