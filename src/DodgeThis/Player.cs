/*
 * Drives a dodgeball player model whose skeleton is split into an upper and a lower bone range,
 * each playing its own animation clip, and keeps a box rigid body, a carried ball, an attached
 * camera and the charge and catch timers in step with it. Outside code sets UpperAnimationState,
 * LowerAnimationState and Commands, and calls PickUpBall, ReleaseBall, StartCharge, EndCharge and
 * Catch. Update then turns the states into clip changes through PlayAnimation, advances the clips
 * and the animator, moves the camera, body and ball to the new pose, and advances charge and catch
 * timing. Commands hold for one frame only, because Update clears them at its end.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BallsEngine.Graphics;
using BallsEngine.GameObjects2D;
using BallsEngine.GameObjects3D;
using BallsEngine.Audio;
using BallsEngine.Physics3D;
using Xclna.Xna.Animation;

#endregion

namespace DodgeThis
{
    /// <summary>
    /// Builds on Object3D, which provides the position, yaw, pitch, roll, animations, animator,
    /// headOffset and attachedCamera members this class reads and writes.
    /// </summary>
    public class Player : Object3D
    {
        #region Constants
        /// <summary>
        /// Inclusive index ranges into animator.BonePoses: 1 to 100 form the upper half (100 bones)
        /// and 101 to 128 the lower half (28 bones). Bone 0 is in neither list, so PlayAnimation
        /// never assigns it a clip. The model needs at least 129 bone poses, or the constructor's
        /// indexing throws.
        /// </summary>
        const int upperHalfBegin = 1;
        const int upperHalfEnd = 100;
        const int lowerHalfBegin = 101;
        const int lowerHalfEnd = 128;
        #endregion

        #region Variables
        Team team;
        public int ID;

        /// <summary>
        /// Requested states for each half, set from outside through the properties; Update compares
        /// them with the current clip names and switches clips when they disagree.
        /// </summary>
        LowerAnimationState lowerState;
        UpperAnimationState upperState;

        /// <summary>
        /// Filled once in the constructor from the bone ranges. PlayAnimation points every bone in
        /// one list at the same clip, which is how the two halves run different clips at the same
        /// time.
        /// </summary>
        List<BonePose> upperHalfBones;
        List<BonePose> lowerHalfBones;
        /// <summary>
        /// The right-hand bone, found by name in the upper range. Update uses its absolute
        /// transform to place CarriedBall, so carrying a ball depends on this bone having been
        /// found.
        /// </summary>
        BonePose hand;

        /// <summary>
        /// Keys into animations. Update indexes the dictionary with both names every frame, so any
        /// value assigned through the properties must name an existing clip.
        /// </summary>
        string currentUpperAnimation;
        string currentLowerAnimation;

        bool isPlaying;
        /// <summary>
        /// True between StartCharge and EndCharge; while it is set, Update grows Charge and holds
        /// the ball at the charging offset.
        /// </summary>
        bool charging;

        /// <summary>
        /// Registered with the physics manager in the constructor and moved by Update to follow the
        /// model every frame.
        /// </summary>
        CollisionPlayer colBox;

        /// <summary>
        /// Set by Catch and cleared by Update once CatchTimeRemaining runs out.
        /// </summary>
        public bool IsCatching;
        public bool IsBlocking;
        /// <summary>
        /// Counts down from MaxCatchTime while IsCatching is set.
        /// </summary>
        public TimeSpan CatchTimeRemaining;
        /// <summary>
        /// Grows on every Update and is reset to zero by a successful Catch. It starts at zero, so
        /// the first Catch succeeds only after TimeBetweenCatches of updates have passed.
        /// </summary>
        public TimeSpan TimeSinceLastCatch;
        public bool AbleToCatch = true;

        /// <summary>
        /// Shared by every player and read by Catch and CanCatch.
        /// </summary>
        public static TimeSpan MaxCatchTime; //total amount of time the timespan can go
        public static TimeSpan TimeBetweenCatches; //how long between catches

        /// <summary>
        /// One flag per CommandType value below LastMember, indexed by the enum. Update clears
        /// every flag at its end, so the flags must be set again before each Update that should see
        /// them.
        /// </summary>
        public bool[] Commands;

        #region AI
        /// <summary>
        /// Set by PickUpBall and cleared by ReleaseBall; while it is set, Update moves the ball to
        /// the hand every frame.
        /// </summary>
        public Dodgeball CarriedBall;
        /// <summary>
        /// Throw power, grown by Update while charging and clamped to the range 0 to 100. EndCharge
        /// resets it to zero, so any reader must take the value before calling EndCharge.
        /// </summary>
        public float Charge;
        public bool Dodging;
        public int moveDir;
        public int whichBall;
        public int whichTarget;
        public TimeSpan AItimer;
        public TimeSpan MoveTimer;
        public bool AttackInBalanced;
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// The camera that Update moves to the head position, turned to face opposite the player's
        /// yaw.
        /// </summary>
        public Camera AttachedCamera { get { return attachedCamera; } }
        /// <summary>
        /// Applies the same test that Catch uses to decide whether a new catch window may open.
        /// </summary>
        public bool CanCatch
        {
            get
            {
                return TimeSinceLastCatch >= TimeBetweenCatches;
            }
        }

        public CollisionShape CollisionShape { get { return colBox; } }

        /// <summary>
        /// These setters only store the state; the matching clip change happens on the next Update.
        /// </summary>
        public UpperAnimationState UpperAnimationState { get { return upperState; } set { upperState = value; } }
        public LowerAnimationState LowerAnimationState { get { return lowerState; } set { lowerState = value; } }
        /// <summary>
        /// Assigning a name here neither restarts nor switches a clip; it only changes what Update
        /// compares and advances.
        /// </summary>
        public string CurrentUpperAnimation { get { return currentUpperAnimation; } set { currentUpperAnimation = value; } }
        public string CurrentLowerAnimation { get { return currentLowerAnimation; } set { currentLowerAnimation = value; } }
        public bool IsPlaying { get { return isPlaying; } set { isPlaying = value; } }
        public Team Team { get { return team; } set { team = value; } }
        #endregion

        /// <summary>
        /// Creates the model under the name "player" plus the team, builds the bone lists, starts
        /// both halves on idle and creates the physics box. The bone lists must be filled before
        /// the PlayAnimation calls, because those calls walk the lists.
        /// </summary>
        public Player(Team team, Vector3 initPos) : base("player" + team.ToString(), initPos)
        {
            // The defaults apply only when both statics are non-positive, so values set before the
            // first player is built are kept.
            if (MaxCatchTime <= TimeSpan.Zero && TimeBetweenCatches <= TimeSpan.Zero)
            {
                MaxCatchTime = new TimeSpan(0, 0, 0, 0, 600);
                TimeBetweenCatches = new TimeSpan(0, 0, 3);
            }

            // Every clip in the dictionary plays at twice its speed, for both halves.
            foreach (KeyValuePair<string, AnimationController> kvPair in animations)
            {
                kvPair.Value.SpeedFactor = 2f;
            }

            this.team = team;

            lowerState = LowerAnimationState.idle;
            upperState = UpperAnimationState.idle;

            // Height of the camera above position; Update adds it when placing the attached
            // camera.
            headOffset = new Vector3(0, 50, 0);
            // LastMember serves as the count, so valid command indices run from 0 to LastMember
            // minus 1.
            Commands = new bool[(int)CommandType.LastMember];

            upperHalfBones = new List<BonePose>();
            for (int i = upperHalfBegin; i <= upperHalfEnd; i++)
            {
                upperHalfBones.Add(animator.BonePoses[i]);
                // If several bones in the range carry this name, the last one wins; if none does,
                // hand stays null.
                if (animator.BonePoses[i].Name == "Bip01_R_Hand")
                    hand = animator.BonePoses[i];
            }

            lowerHalfBones = new List<BonePose>();
            for (int i = lowerHalfBegin; i <= lowerHalfEnd; i++)
            {
                lowerHalfBones.Add(animator.BonePoses[i]);
            }
            currentUpperAnimation = "idle";
            currentLowerAnimation = "idle";

            // Each call resets the idle clip's time and assigns it to every bone in that half's
            // list.
            PlayAnimation(currentUpperAnimation, BodyHalf.upper);
            PlayAnimation(currentLowerAnimation, BodyHalf.lower);

            isPlaying = true;

            charging = false;
            Dodging = false;
            Charge = 0f;

            #region AI
            moveDir = -1;
            whichBall = -1;
            whichTarget = -1;
            AItimer = TimeSpan.Zero;
            MoveTimer = TimeSpan.Zero;
            AttackInBalanced = false;
            #endregion

            // generate collision box
            colBox = new CollisionPlayer();
            colBox.Owner = this;
            colBox.RigidBody = new RigidBody(null);

            // The body starts 5 units above initPos, but from the first Update on it is placed 25
            // units above position.
            colBox.RigidBody.Position = initPos + new Vector3(0, 5f, 0f);
            colBox.Extents = new Vector3(6f, 28f, 6f);
            colBox.RigidBody.Rotation = Vector3.Zero;

            // figure out mass
            float mass = (colBox.Extents.X * colBox.Extents.Y * colBox.Extents.Z) * 8;

            // set rigid body properties
            colBox.RigidBody.SetMass(mass);
            // The mass works out to 6 × 28 × 6 × 8 = 8064, and the inertia tensor is derived from
            // that same mass and the extents.
            colBox.RigidBody.SetInertiaTensor(MatrixExtension.CreateSolidCuboidInertiaTensor(mass, colBox.Extents));

            // set up collision flags
            colBox.CategoryFlags = 1;
            colBox.CollisionFlags = 1;

            // set up rigid body settings
            colBox.RigidBody.Flags = RigidBodyFlags.None;
            colBox.RigidBody.Friction = 0.5f;
            colBox.RigidBody.Restitution = 0.6f;
            colBox.RigidBody.LinearDamping = 0.95f;
            colBox.RigidBody.AngularDamping = 0.8f;
            colBox.RigidBody.Acceleration = new Vector3(0, 0, 0);
            colBox.RigidBody.SetEnabled(true);
            // These calls come after every property is assigned and before AddGeometry, so the box
            // enters the physics manager with its final settings.
            colBox.RigidBody.CalculateDerivedData();
            colBox.CalculateInternals();

            // add into collision manager
            GameplayState.physics.AddGeometry(colBox);
        }

        /// <summary>
        /// Updates the player.
        /// </summary>
        /// <param name="gameTime">The GameTime.</param>
        public override void Update(GameTime gameTime)
        {
            #region What are we playing?
            #region Upper Half
            // Upper half: each state maps to one clip name. A new clip starts only when the name
            // differs, so a clip that is already running keeps its time instead of restarting
            // every frame.
            switch (upperState)
            {
                case UpperAnimationState.idle:
                    if (CurrentUpperAnimation != "idle")
                    {
                        // An unfinished throw is not cut short: idle waits until throwBall's
                        // elapsed time reaches its duration. For example, a request for idle
                        // halfway through the throw keeps throwBall for the remaining half and
                        // then switches.
                        if (currentUpperAnimation != "throwBall" || animations[currentUpperAnimation].ElapsedTime >= animations[currentUpperAnimation].Duration)
                            PlayAnimation("idle", BodyHalf.upper);
                    }
                    break;
                case UpperAnimationState.ready:
                    if (CurrentUpperAnimation != "ready")
                    {
                        if (currentUpperAnimation != "throwBall" || animations[currentUpperAnimation].ElapsedTime >= animations[currentUpperAnimation].Duration)
                            PlayAnimation("ready", BodyHalf.upper);
                    }
                    break;
                // One-shot clips are set not to loop right after PlayAnimation, on the controller
                // it has just selected, so they play once.
                case UpperAnimationState.chargeThrow:
                    if (CurrentUpperAnimation != "chargeBall")
                    {
                        PlayAnimation("chargeBall", BodyHalf.upper);

                        animations[currentUpperAnimation].IsLooping = false;
                    }
                    break;
                case UpperAnimationState.releaseThrow:
                    if (CurrentUpperAnimation != "throwBall")
                    {
                        PlayAnimation("throwBall", BodyHalf.upper);

                        animations[currentUpperAnimation].IsLooping = false;
                    }
                    break;
                case UpperAnimationState.dodgeLeft:
                    if (CurrentUpperAnimation != "dodgeLeft")
                    {
                        PlayAnimation("dodgeLeft", BodyHalf.upper);

                        animations[currentUpperAnimation].IsLooping = false;
                    }
                    break;
                case UpperAnimationState.dodgeRight:
                    if (CurrentUpperAnimation != "dodgeRight")
                    {
                        PlayAnimation("dodgeRight", BodyHalf.upper);

                        animations[currentUpperAnimation].IsLooping = false;
                    }
                    break;
                case UpperAnimationState.catchBall:
                    if (CurrentUpperAnimation != "catch")
                    {
                        PlayAnimation("catch", BodyHalf.upper);

                        animations[currentUpperAnimation].IsLooping = false;
                    }
                    break;
                case UpperAnimationState.blockBall:
                    if (CurrentUpperAnimation != "block")
                    {
                        PlayAnimation("block", BodyHalf.upper);

                        animations[currentUpperAnimation].IsLooping = false;
                    }
                    break;
                // Any other upper state falls back to idle without waiting for a throw to finish.
                default:
                    if (CurrentUpperAnimation != "idle")
                        PlayAnimation("idle", BodyHalf.upper);
                    break;
            }
            #endregion

            #region Lower Half
            // Lower half: walking and running are built from alternating left and right step
            // clips, each played once, rather than from one looping clip.
            switch (lowerState)
            {
                case LowerAnimationState.idle:
                    if (CurrentLowerAnimation != "idle")
                        PlayAnimation("idle", BodyHalf.lower);
                    break;
                case LowerAnimationState.walkForward:
                    // Any clip outside the walk and run set first gives way to startWalk. For
                    // example, from idle, startWalk plays; when it ends, leftWalk plays; when that
                    // ends, rightWalk plays; then leftWalk again, and so on. A run step that is
                    // already playing is allowed to finish and is then continued as a walk step.
                    if (currentLowerAnimation != "startWalk" &&
                        CurrentLowerAnimation != "leftWalk" &&
                        currentLowerAnimation != "rightWalk" &&
                        currentLowerAnimation != "rightRun" &&
                        currentLowerAnimation != "leftRun")
                    {
                        PlayAnimation("startWalk", BodyHalf.lower);
                        animations[currentLowerAnimation].IsLooping = false;
                    }
                    else if (currentLowerAnimation == "startWalk" || currentLowerAnimation == "rightWalk" || currentLowerAnimation == "rightRun")
                    {
                        if (animations[currentLowerAnimation].Duration <= animations[currentLowerAnimation].ElapsedTime)
                        {
                            PlayAnimation("leftWalk", BodyHalf.lower);
                            animations[currentLowerAnimation].IsLooping = false;
                        }
                    }
                    else if (currentLowerAnimation == "leftWalk" || currentLowerAnimation == "leftRun")
                    {
                        if (animations[currentLowerAnimation].Duration <= animations[currentLowerAnimation].ElapsedTime)
                        {
                            PlayAnimation("rightWalk", BodyHalf.lower);
                            animations[currentLowerAnimation].IsLooping = false;
                        }
                    }
                    break;
                // Running shares startWalk and accepts walk steps, but switches from them to the
                // opposite run step at once, while a run step is replaced only after it ends. For
                // example, a rightWalk in progress becomes leftRun on this frame, and leftRun then
                // runs to its end before rightRun starts.
                case LowerAnimationState.runForward:
                    if (currentLowerAnimation != "startWalk" &&
                        CurrentLowerAnimation != "leftRun" &&
                        currentLowerAnimation != "rightRun" &&
                        currentLowerAnimation != "rightWalk" &&
                        currentLowerAnimation != "leftWalk")
                    {
                        PlayAnimation("startWalk", BodyHalf.lower);
                        animations[currentLowerAnimation].IsLooping = false;
                    }
                    else if (currentLowerAnimation == "startWalk" || currentLowerAnimation == "rightRun" || currentLowerAnimation == "rightWalk")
                    {
                        if (CurrentLowerAnimation == "rightRun")
                        {
                            if (animations[currentLowerAnimation].Duration <= animations[currentLowerAnimation].ElapsedTime)
                            {
                                PlayAnimation("leftRun", BodyHalf.lower);
                                animations[currentLowerAnimation].IsLooping = false;
                            }
                        }
                        else
                        {
                            PlayAnimation("leftRun", BodyHalf.lower);
                            animations[currentLowerAnimation].IsLooping = false;
                        }
                    }
                    else if (currentLowerAnimation == "leftRun" || currentLowerAnimation == "leftWalk")
                    {
                        if (CurrentLowerAnimation == "leftRun")
                        {
                            if (animations[currentLowerAnimation].Duration <= animations[currentLowerAnimation].ElapsedTime)
                            {
                                PlayAnimation("rightRun", BodyHalf.lower);
                                animations[currentLowerAnimation].IsLooping = false;
                            }
                        }
                        else
                        {
                            PlayAnimation("rightRun", BodyHalf.lower);
                            animations[currentLowerAnimation].IsLooping = false;
                        }
                    }
                    break;
                // Backward walking repeats the forward pattern with the back step clips and begins
                // with the same startWalk clip.
                case LowerAnimationState.walkBackward:
                    if (currentLowerAnimation != "startWalk" &&
                        CurrentLowerAnimation != "leftBackWalk" &&
                        currentLowerAnimation != "rightBackWalk" &&
                        CurrentLowerAnimation != "leftBackRun" &&
                        currentLowerAnimation != "rightBackRun")
                    {
                        PlayAnimation("startWalk", BodyHalf.lower);
                        animations[currentLowerAnimation].IsLooping = false;
                    }
                    else if (currentLowerAnimation == "startWalk" || currentLowerAnimation == "rightBackWalk" || currentLowerAnimation == "rightBackRun")
                    {
                        if (animations[currentLowerAnimation].Duration <= animations[currentLowerAnimation].ElapsedTime)
                        {
                            PlayAnimation("leftBackWalk", BodyHalf.lower);
                            animations[currentLowerAnimation].IsLooping = false;
                        }
                    }
                    else if (currentLowerAnimation == "leftBackWalk" || currentLowerAnimation == "leftBackRun")
                    {
                        if (animations[currentLowerAnimation].Duration <= animations[currentLowerAnimation].ElapsedTime)
                        {
                            PlayAnimation("rightBackWalk", BodyHalf.lower);
                            animations[currentLowerAnimation].IsLooping = false;
                        }
                    }
                    break;
                // Backward running mirrors runForward: startWalk and the back walk steps give way
                // at once to the opposite back run step, while back run steps give way only after
                // they end.
                case LowerAnimationState.runBackward:
                    if (currentLowerAnimation != "startWalk" &&
                        CurrentLowerAnimation != "leftBackRun" &&
                        currentLowerAnimation != "rightBackRun" &&
                        CurrentLowerAnimation != "leftBackWalk" &&
                        currentLowerAnimation != "rightBackWalk")
                    {
                        PlayAnimation("startWalk", BodyHalf.lower);
                        animations[currentLowerAnimation].IsLooping = false;
                    }
                    else if (currentLowerAnimation == "startWalk" || currentLowerAnimation == "rightBackRun" || currentLowerAnimation == "rightBackWalk")
                    {
                        if (CurrentLowerAnimation == "rightBackRun")
                        {
                            if (animations[currentLowerAnimation].Duration <= animations[currentLowerAnimation].ElapsedTime)
                            {
                                PlayAnimation("leftBackRun", BodyHalf.lower);
                                animations[currentLowerAnimation].IsLooping = false;
                            }
                        }
                        else
                        {
                            PlayAnimation("leftBackRun", BodyHalf.lower);
                            animations[currentLowerAnimation].IsLooping = false;
                        }
                    }
                    else if (currentLowerAnimation == "leftBackRun" || currentLowerAnimation == "leftBackWalk")
                    {
                        if (CurrentLowerAnimation == "leftBackRun")
                        {
                            if (animations[currentLowerAnimation].Duration <= animations[currentLowerAnimation].ElapsedTime)
                            {
                                PlayAnimation("rightBackRun", BodyHalf.lower);
                                animations[currentLowerAnimation].IsLooping = false;
                            }
                        }
                        else
                        {
                            PlayAnimation("rightBackRun", BodyHalf.lower);
                            animations[currentLowerAnimation].IsLooping = false;
                        }
                    }
                    break;
                // Strafing from idle first plays a start clip, which is replaced by the side clip
                // on the next Update because it is neither idle nor the side clip.
                case LowerAnimationState.strafeLeft:
                    if (CurrentLowerAnimation == "idle")
                        PlayAnimation("startWalk", BodyHalf.lower); // quick start
                    else if (CurrentLowerAnimation != "sideLeft")
                        PlayAnimation("sideLeft", BodyHalf.lower);
                    break;
                case LowerAnimationState.strafeRight:
                    if (CurrentLowerAnimation == "idle")
                        PlayAnimation("sideRightStart", BodyHalf.lower); // quick start
                    else if (CurrentLowerAnimation != "sideRight")
                        PlayAnimation("sideRight", BodyHalf.lower);
                    break;
                case LowerAnimationState.dodgeLeft:
                    if (CurrentLowerAnimation != "dodgeLeft")
                    {
                        PlayAnimation("dodgeLeft", BodyHalf.lower);

                        animations[currentLowerAnimation].IsLooping = false;
                    }
                    break;
                case LowerAnimationState.dodgeRight:
                    if (CurrentLowerAnimation != "dodgeRight")
                    {
                        PlayAnimation("dodgeRight", BodyHalf.lower);

                        animations[currentLowerAnimation].IsLooping = false;
                    }
                    break;
                case LowerAnimationState.catchBall:
                    if (CurrentLowerAnimation != "catch")
                    {
                        PlayAnimation("catch", BodyHalf.lower);
                        animations[currentLowerAnimation].IsLooping = false;
                    }
                    break;
                case LowerAnimationState.blockBall:
                    if (CurrentLowerAnimation != "block")
                    {
                        PlayAnimation("block", BodyHalf.lower);
                        animations[currentLowerAnimation].IsLooping = false;
                    }
                    break;
                // Any other lower state leaves the current clip running.
                default:
                    break;
            }
            #endregion
            #endregion

            // Only the current controllers advance, a clip both halves share once. The animator is
            // updated after them so the bone poses reflect this frame's clip time.
            animations[currentUpperAnimation].Update(gameTime);
            if (currentLowerAnimation != currentUpperAnimation)
                animations[currentLowerAnimation].Update(gameTime);
            animator.Update(gameTime);

            // attach camera
            if (attachedCamera != null)
            {
                attachedCamera.Position = position + headOffset;
                // MathHelper.ToRadians(180) is π, so the camera yaw is turned half a circle from
                // the player's yaw.
                attachedCamera.Yaw = yaw + MathHelper.ToRadians(180);
            }

            // physics
            colBox.RigidBody.Position = position;
            // The body is centred 25 units above the model's position, and its orientation is
            // rebuilt from yaw, pitch and roll every frame, so the body follows the model. Forces
            // are cleared after the body is placed.
            colBox.RigidBody.Position.Y += 25;
            colBox.RigidBody.Orientation = Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll);
            colBox.RigidBody.ClearForces();

            // ball & hand
            if (CarriedBall != null)
            {
                // The ball radius is truncated to an int and used as the hand offset. For example,
                // a radius of 4.7 gives an offset of 4, so the resting offset is (-6, 4, 0) and
                // the charging offset is (0, 4, -6), both rotated by the player's yaw, pitch and
                // roll.
                int offset = (int)CarriedBall.CollisionSphere.Radius;
                if (!charging)
                {
                    Vector3 handPos = Vector3.Transform(new Vector3(-offset - 2, offset, 0), Matrix.CreateFromYawPitchRoll(yaw, pitch, roll));

                    // The hand bone's model-space transform is rotated like the player and then
                    // moved to position minus the rotated offset; transforming Vector3.One through
                    // it gives the point where the ball is drawn.
                    Matrix handTrans = animator.GetAbsoluteTransform(hand.Index) * Matrix.CreateFromYawPitchRoll(yaw, pitch, roll) * Matrix.CreateTranslation(position - handPos);
                    CarriedBall.Position = Vector3.Transform(Vector3.One, handTrans);
                }
                else
                {
                    Vector3 handPos = Vector3.Transform(new Vector3(0, offset, -offset - 2), Matrix.CreateFromYawPitchRoll(yaw, pitch, roll));

                    Matrix handTrans = animator.GetAbsoluteTransform(hand.Index) * Matrix.CreateFromYawPitchRoll(yaw, pitch, roll) * Matrix.CreateTranslation(position - handPos);
                    CarriedBall.Position = Vector3.Transform(Vector3.One, handTrans);
                }

            }
            #region Throwing/Charging
            if (charging == true)
            {
                // ElapsedGameTime.Milliseconds is only the millisecond component, which equals the
                // whole frame length for frames under a second. For example, a 16 ms frame adds 16
                // / 30 ≈ 0.53, so an uninterrupted charge reaches the cap of 100 after about 3000
                // ms.
                Charge += gameTime.ElapsedGameTime.Milliseconds / 30f;
                Charge = MathHelper.Clamp(Charge, 0f, 100f);
            }
            #endregion
            #region Catching
            if (IsCatching)
            {
                // The catch window counts down in game time. It is clamped to zero so a later
                // Catch starts from a clean value.
                CatchTimeRemaining -= gameTime.ElapsedGameTime;
                if (CatchTimeRemaining <= TimeSpan.Zero)
                {
                    IsCatching = false;
                    CatchTimeRemaining = TimeSpan.Zero;
                }
            }

            // Grows every frame, whether or not a catch is active, so the cooldown is counted from
            // the start of the last successful catch.
            TimeSinceLastCatch += gameTime.ElapsedGameTime;
            #endregion

            for (int i = 0; i < Commands.Length; i++)
                Commands[i] = false;
        }

        /// <summary>
        /// Picks up a ball.
        /// </summary>
        /// <param name="ball">The ball to pick up.</param>
        public void PickUpBall(Dodgeball ball)
        {
            // Both sides must be free: a player who already holds a ball, or a ball that someone
            // already holds, leaves everything unchanged. While the ball is carried, its body is
            // disabled and placed at (0, 500, 0), and Update draws the ball at the hand instead.
            if (CarriedBall == null && ball.CarriedBy == null)
            {
                CarriedBall = ball;
                ball.CarriedBy = this;
                ball.CollisionSphere.RigidBody.SetEnabled(false);
                ball.CollisionSphere.RigidBody.Position = new Vector3(0, 500, 0);
            }
        }

        /// <summary>
        /// Releases the ball.
        /// </summary>
        public void ReleaseBall()
        {
            if (CarriedBall != null)
            {
                // The carrier link is cleared on both sides. The body is moved to where the ball
                // was last drawn and switched back on, so it continues from the hand.
                CarriedBall.CarriedBy = null;
                CarriedBall.CollisionSphere.RigidBody.Position = CarriedBall.Position;
                CarriedBall.CollisionSphere.RigidBody.SetEnabled(true);
                CarriedBall.Position = new Vector3(0, -10f, 0);
                CarriedBall = null;
            }
        }

        /// <summary>
        /// Plays a specified animation on a specified body half.
        /// </summary>
        /// <param name="name">The animation ID.</param>
        /// <param name="half">The body half.</param>
        public void PlayAnimation(string name, BodyHalf half)
        {
            // Every call restarts the clip at ElapsedTime 0, even when that clip is already
            // playing, which is why Update calls this only when the name changes.
            if (half == BodyHalf.upper)
            {
                // An unknown name throws before any upper bone or the upper clip name is changed.
                if (!animations.ContainsKey(name))
                    throw new Exception("Animation ID \"" + name + "\" not found in Model's list of animations.");
                animations[name].ElapsedTime = 0;

                // Update the bones for the new animation.
                for (int i = 0; i < upperHalfBones.Count; i++)
                {
                    // Every bone in the half gets the same controller and no blend controller, so
                    // the switch is an immediate cut with no blending. A clip name used by both
                    // halves is driven by one shared controller.
                    upperHalfBones[i].CurrentController = animations[name];
                    upperHalfBones[i].CurrentBlendController = null;
                }
                currentUpperAnimation = name;
            }
            else
            {

                currentLowerAnimation = name;
                if (!animations.ContainsKey(name))
                    throw new Exception("Animation ID \"" + name + "\" not found in Model's list of animations.");
                animations[name].ElapsedTime = 0;

                // Update the bones for the new animation.
                for (int i = 0; i < lowerHalfBones.Count; i++)
                {
                    lowerHalfBones[i].CurrentController = animations[name];
                    lowerHalfBones[i].CurrentBlendController = null;
                }
            }
        }

        /// <summary>
        /// Charging continues from whatever value Charge holds, and only EndCharge sets it back to
        /// zero.
        /// </summary>
        public void StartCharge()
        {
            charging = true;
        }

        public void EndCharge()
        {
            charging = false;
            Charge = 0f;
        }

        /// <summary>
        /// A request during the cooldown is ignored. With the defaults, a catch at 0 s opens a 600
        /// ms window, and the next request succeeds only once 3 s have been added to
        /// TimeSinceLastCatch.
        /// </summary>
        public void Catch()
        {
            if (TimeSinceLastCatch >= TimeBetweenCatches)
            {
                IsCatching = true;
                TimeSinceLastCatch = TimeSpan.Zero;
                CatchTimeRemaining = MaxCatchTime;
            }
        }

        /// <summary>
        /// Checks if the current animation is done playing.
        /// </summary>
        public bool CurrentUpperAnimationIsDone()
        {
            // Reports the clip as done once the upper clip's time reaches its duration, the same
            // test Update's idle and ready cases apply to throwBall.
            return animations[currentUpperAnimation].ElapsedTime >= animations[currentUpperAnimation].Duration;
        }
    }
}
