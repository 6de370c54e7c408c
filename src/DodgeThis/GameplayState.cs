/*
 * Runs one two-player split-screen dodgeball match. The constructor builds the walls, two equal
 * teams, the balls, two cameras, two HUDs and the venue music. Each focused Update runs in this
 * order: the AI fills command flags for uncontrolled players, UpdatePlayers turns all flags into
 * moves, dodges, catches and throws, physics steps, and the collision list then decides bounces,
 * hits and catches before a winner is checked. HandleInput writes the same flags from gamepad i
 * into controlledPlayers[i], so humans and AI share one movement path. Draw renders the scene once
 * per half-screen viewport, then the glass, then the shared clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BallsEngine.Audio;
using BallsEngine.Graphics;
using BallsEngine.GameObjects2D;
using BallsEngine.GameObjects3D;
using GameStateManagement;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using BallsEngine.Physics3D;


namespace DodgeThis
{
    /// <summary>
    /// Manages the gameplay logic for the game state, including input processing
    /// and other game related functions.
    /// </summary>
    class GameplayState : GameScreen
    {
        /// <summary>
        /// Set on the first focused Update, right after GameStartScreen is pushed, so that screen
        /// is added only once per match.
        /// </summary>
        public bool gameStarted;

        /// <summary>
        /// Loaded once in the constructor. Ball count, team size, venue, match length, sound,
        /// music, stick sensitivity and inverted look are all read from it.
        /// </summary>
        Options options;
        /// <summary>
        /// Gamepad, set in the constructor, makes HandleInput read stick and button state from pad
        /// i.
        /// </summary>
        ControlMode controlMode;

        /// <summary>
        /// Counts down from the configured minutes and is also the clock Draw shows. Update clamps
        /// it at zero, and zero ends the match.
        /// </summary>
        TimeSpan matchLength;

        int numBalls;
        int numPlayers;

        /// <summary>
        /// Radians per unit of look input per millisecond; HandleInput multiplies it by stick
        /// deflection, sensitivity and elapsed milliseconds.
        /// </summary>
        float cameraRotationSpeed;
        /// <summary>
        /// Walk, run and dodge speeds are world units per millisecond of elapsed game time, so a 16
        /// ms frame moves 0.48, 1.6 and 3.2 units.
        /// </summary>
        float cameraWalkSpeed;
        float cameraRunSpeed;
        float cameraDodgeSpeed;
        /// <summary>
        /// Symmetric clamp on camera pitch: 45 degrees up or down.
        /// </summary>
        float maxPitch;
        Camera cameraBlue;
        Camera cameraRed;
        /// <summary>
        /// Index 0 is the blue top half and index 1 the red bottom half; ports, cameras, huds,
        /// smarts and controlledPlayers all share this indexing.
        /// </summary>
        Viewport[] ports = new Viewport[2];
        Camera[] cameras = new Camera[2];
        Viewport viewDefault;
        Viewport viewOne;
        Viewport viewTwo;

        /// <summary>
        /// Four box walls around the court, registered with physics in the constructor.
        /// </summary>
        CollisionWall[] walls;

        List<Player> teamRed;
        List<Player> teamBlue;
        /// <summary>
        /// Position, within its team list, of the player each pad currently drives; advanced with
        /// wrap-around by ControlNextPlayer and ControlPreviousPlayer.
        /// </summary>
        int redIndex;
        int blueIndex;
        /// <summary>
        /// Slot 0 is the blue player driven by pad one and slot 1 the red player driven by pad two;
        /// rewritten whenever control switches.
        /// </summary>
        Player[] controlledPlayers;
        List<Dodgeball> balls;

        Arena arena;
        Object3D court;
        Object3D glass;

        Font FPSCounter;
        Font time;
        /// <summary>
        /// Static, so other classes can reach the physics world through GameplayState.physics; each
        /// new GameplayState replaces it.
        /// </summary>
        public static Physics3D physics;
        /// <summary>
        /// Gathers contacts during physics.Update; Update reads CollisionsSinceLastUpdate before
        /// calling collisionHandler.Update.
        /// </summary>
        public CollisionHandler collisionHandler;

        HUD displayTop;
        HUD displayBottom;
        HUD[] huds;

        AI p1smarts;
        AI p2smarts;
        AI[] smarts;

        /// <summary>
        /// Every cue this screen starts is kept here, so finished ones can be pruned and ExitScreen
        /// can stop the rest.
        /// </summary>
        List<Cue> sounds;

        /// <summary>
        /// Recomputed from IsPlaying on every focused Update, just before the end-of-match check.
        /// </summary>
        bool teamBlueEliminated = false;
        bool teamRedEliminated = false;

        /// <summary>
        /// Spinning circle models kept three units above each controlled player, so both halves
        /// show who is being driven.
        /// </summary>
        Object3D[] indicators;

        /// <summary>
        /// Additive blend: the glass colour scaled by its alpha is added to what is already in the
        /// buffer, so the glass lightens the scene behind it and never hides it.
        /// </summary>
        static readonly BlendState glassBlend = new BlendState { ColorSourceBlend = Blend.SourceAlpha, AlphaSourceBlend = Blend.SourceAlpha,
            ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One, ColorBlendFunction = BlendFunction.Add };

        /// <summary>
        /// Builds the whole match from saved options. The order matters: SetInitialPlayerPositions
        /// needs the team lists, and the camera setup needs the players already placed.
        /// </summary>
        public GameplayState()
        {
            options = new Options();
            options.Load();

            controlMode = ControlMode.Gamepad;

            sounds = new List<Cue>();

            // Both teams get numPlayers members. UpdatePlayers seats benched players by ID in a
            // five-entry table, so IDs must stay between 0 and 4.
            numBalls = options.NumberOfBalls;
            numPlayers = options.NumberOfPlayers;

            // 0.005 degrees is about 0.0000873 radians, so a full stick at medium sensitivity (20)
            // over a 16 ms frame turns about 0.028 radians.
            cameraRotationSpeed = MathHelper.ToRadians(0.005f);
            cameraWalkSpeed = 0.03f;
            cameraRunSpeed = 0.1f;
            cameraDodgeSpeed = 0.2f;

            maxPitch = MathHelper.ToRadians(45);

            displayTop = new HUD();
            displayBottom = new HUD();

            huds = new HUD[2];
            huds[0] = displayTop;
            huds[1] = displayBottom;

            // The timer position set below is replaced on every focused Update, which pins the
            // clock just above the split line.
            FPSCounter = new Font("testFont");
            FPSCounter.Position = new Vector2(5, 5);
            FPSCounter.Tint = Color.Green;

            time = new Font("timer");
            time.Position = new Vector2(GraphicsEngine.Width / 2 - 40,
                GraphicsEngine.Height / 2 - 16);
            time.Tint = Color.Gray;

            collisionHandler = new CollisionHandler();
            physics = new Physics3D(GraphicsEngine.Game, collisionHandler);

            // Walls sit at x = ±360 and z = ±180, each given the unit axis pointing back toward
            // the origin; the player bounds of ±350 and ±170 lie inside them.
            walls = new CollisionWall[4];
            for (int i = 0; i < 4; ++i)
            {
                walls[i] = new CollisionWall();
            }

            float wallWidth = 360;
            physics.SetupWallBox(walls[0], new Vector3(wallWidth, 0, 0),
                -Vector3.UnitX, new Vector3(1, wallWidth, 180));
            physics.SetupWallBox(walls[1], new Vector3(-wallWidth, 0, 0),
                Vector3.UnitX, new Vector3(1, wallWidth, 180));
            physics.SetupWallBox(walls[2], new Vector3(0, 0, 180),
                -Vector3.UnitZ, new Vector3(wallWidth, wallWidth, 1));
            physics.SetupWallBox(walls[3], new Vector3(0, 0, -180),
                Vector3.UnitZ, new Vector3(wallWidth, wallWidth, 1));

            cameraBlue = new Camera();
            cameraRed = new Camera();

            viewDefault = GraphicsEngine.Device.Viewport;
            viewOne = viewDefault;
            viewTwo = viewDefault;

            // For a 720-pixel-high back buffer, each view is 360 pixels tall and the lower one
            // begins at Y = 360.
            viewOne.Height = viewDefault.Height / 2;
            viewTwo.Height = viewDefault.Height / 2;
            // The lower view starts at half height. The two views split the back buffer top and
            // bottom.
            viewTwo.Y = viewDefault.Height / 2;

            // Blue takes the top half and red the bottom half; ports and cameras below copy the
            // same order.
            cameraBlue.Viewport = viewOne;
            cameraRed.Viewport = viewTwo;

            ports[0] = viewOne;
            ports[1] = viewTwo;

            cameras[0] = cameraBlue;
            cameras[1] = cameraRed;

            arena = new Arena(options.Venue);
            court = new Object3D(arena.CourtName, Vector3.Zero);

            glass = new Object3D("glass", Vector3.Zero);

            // Only these three venue names start a theme, and any other venue plays no music. Each
            // cue is stored so ExitScreen can stop it.
            if (options.MusicEnabled)
            {
                if (options.Venue == "space")
                {
                    sounds.Add(SoundEngine.PlayCue("spacetheme"));
                }

                else if (options.Venue == "arena")
                {
                    sounds.Add(SoundEngine.PlayCue("arenatheme"));
                }

                else if (options.Venue == "school")
                {
                    sounds.Add(SoundEngine.PlayCue("schoolsout"));
                }
            }
            
            // AI 0 drives the blue team and AI 1 the red team, matching smarts[0] and smarts[1] in
            // Update and HandleInput.
            p1smarts = new AI(0);
            p2smarts = new AI(1);
            smarts = new AI[2];
            smarts[0] = p1smarts;
            smarts[1] = p2smarts;

            // Create the players
            teamBlue = new List<Player>();
            for (int i = 0; i < numPlayers; ++i)
            {
                teamBlue.Add(new Player(Team.blue, Vector3.Zero));
                // ID is the player's index within its team and picks the bench seat when the
                // player is out.
                teamBlue[i].ID = i;
            }

            teamRed = new List<Player>();
            for (int i = 0; i < numPlayers; ++i)
            {
                teamRed.Add(new Player(Team.red, Vector3.Zero));
                teamRed[i].ID = i;
            }

            // Get the players in their initial positions
            SetInitialPlayerPositions();

            // Each pad starts on the first player of its team.
            blueIndex = 0;
            redIndex = 0;

            controlledPlayers = new Player[2];
            
            controlledPlayers[0] = teamBlue[blueIndex];
            // The camera starts at the top of the player's model, with the player's yaw negated.
            cameras[0].Position = controlledPlayers[0].Position + controlledPlayers[0].TopOfModelOffset;
            cameras[0].Yaw = -(controlledPlayers[0].Yaw);
            // Holding a camera is what makes a player human-controlled here, because Update runs
            // the AI only for players whose AttachedCamera is null.
            controlledPlayers[0].AttachCamera(cameras[0]);
            cameras[0].Perspective = CameraState.ThirdPerson;

            controlledPlayers[1] = teamRed[redIndex];
            cameras[1].Position = controlledPlayers[1].Position + controlledPlayers[1].TopOfModelOffset;
            cameras[1].Yaw = -(controlledPlayers[1].Yaw);
            controlledPlayers[1].AttachCamera(cameras[1]);
            cameras[1].Perspective = CameraState.ThirdPerson;

            indicators = new Object3D[2];
            indicators[0] = new Object3D("circle", controlledPlayers[0].Position);
            indicators[1] = new Object3D("circle", controlledPlayers[1].Position);

            indicators[0].PlayAnimation("spin");
            indicators[1].PlayAnimation("spin");

            // Balls line up along x = 0, one every 60 units of z from -160: ball 0 at -160, ball 3
            // at 20, ball 5 at 140. Each collision sphere is registered with physics.
            balls = new List<Dodgeball>(numBalls);
            for (int i = 0; i < numBalls; ++i)
            {
                balls.Add(new Dodgeball(new Vector3(0, 8.01f, -160 + i * 60)));
                physics.AddGeometry(balls[i].CollisionSphere);
            }

            // Whole minutes from options; a setting of 5 starts the clock at 05:00.
            matchLength = new TimeSpan(0, options.MatchLength, 0);
        }

        /// <summary>
        /// Runs all match logic only while this screen has focus, in this order: AI commands,
        /// player updates and throws, indicators, object updates, HUDs, cameras, physics, collision
        /// rules, cue pruning, then the end-of-match check.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
            bool coveredByOtherScreen)
        {
            if (!otherScreenHasFocus)
            {
                // Pushed on the first focused frame, before any match time is spent.
                if (!gameStarted)
                {
                    ScreenManager.AddScreen(new GameStartScreen());
                    gameStarted = true;
                }
                // The clock counts down by elapsed game time. It only advances while this screen
                // has focus, so pause and start screens do not consume match time.
                matchLength -= gameTime.ElapsedGameTime;
                // Centred horizontally less 80 pixels, and 20 pixels above the top edge of the
                // lower viewport, so the clock sits on the split.
                time.Position = new Vector2(GraphicsEngine.DeviceManager.PreferredBackBufferWidth / 2 - 80,
                ports[1].Y - 20);
                time.Tint = Color.White;
                // Red for the last ten seconds, for example at 00:09. Minutes is checked as well,
                // so 01:05 stays white.
                if (matchLength.Minutes == 0 && matchLength.Seconds < 10)
                {
                    time.Tint = Color.Red;
                }

                // One frame can overshoot below zero. Clamping keeps the display at 00:00:00 and
                // lets the equality test for time-out below succeed.
                if (matchLength <= TimeSpan.Zero)
                {
                    matchLength = TimeSpan.Zero;
                }

                arena.Update(gameTime);
                court.Update(gameTime);
                glass.Update(gameTime);

                // The AI runs only for playing players with no camera. Benched players get
                // DoNothing, so UpdatePlayers gives them the idle animation.
                for (int i = 0; i < teamBlue.Count; i++)
                {
                    // update AI
                    if (teamBlue[i].IsPlaying && teamBlue[i].AttachedCamera == null)
                    {
                        smarts[0].Update(gameTime, teamBlue[i], balls, teamBlue, teamRed);
                    }
                    if (!teamBlue[i].IsPlaying)
                    {
                        //add idle command
                        teamBlue[i].Commands[(int)CommandType.DoNothing] = true;
                    }
                }
                for (int i = 0; i < teamRed.Count; i++)
                {
                    // update AI
                    if (teamRed[i].IsPlaying && teamRed[i].AttachedCamera == null)
                    {
                        smarts[1].Update(gameTime, teamRed[i], balls, teamBlue, teamRed);
                    }
                    if (!teamRed[i].IsPlaying)
                    {
                        //add idle command
                        teamRed[i].Commands[(int)CommandType.DoNothing] = true;
                    }
                }

                // UpdatePlayers consumes the flags just set by the AI and by HandleInput. Throw
                // impulses are applied there, before physics.Update.
                foreach (Player p in teamBlue)
                {
                    UpdatePlayers(p, gameTime);
                }

                foreach (Player p in teamRed)
                {
                    UpdatePlayers(p, gameTime);
                }

                // Indicators follow controlledPlayers, which UpdatePlayers may have just changed,
                // so they are placed after it.
                indicators[0].Position = controlledPlayers[0].Position + new Vector3(0, 3, 0);
                indicators[1].Position = controlledPlayers[1].Position + new Vector3(0, 3, 0);

                indicators[0].Update(gameTime);
                indicators[1].Update(gameTime);

                for (int i = 0; i < teamBlue.Count; i++)
                {
                    teamBlue[i].Update(gameTime);
                }
                for (int i = 0; i < teamRed.Count; i++)
                {
                    teamRed[i].Update(gameTime);
                }
                for (int i = 0; i < balls.Count; i++)
                {
                    balls[i].Update(gameTime);
                }


                huds[0].Update(gameTime, controlledPlayers[0], teamBlue);
                huds[1].Update(gameTime, controlledPlayers[1], teamRed);

                // Cameras update after the players have moved this frame.
                cameraBlue.Update(gameTime);
                cameraRed.Update(gameTime);

                // Physics steps after UpdatePlayers has applied any throw impulses, and the
                // contacts it reports are read just below.
                physics.Update(gameTime);

                List<GameCollision> collisions = collisionHandler.CollisionsSinceLastUpdate;
                // Collisions are ignored for the first two seconds of a match. With MatchLength 5
                // the threshold is 04:58, so the rules apply only once the clock is below it.
                if (matchLength < new TimeSpan(0, options.MatchLength - 1, 58))
                {
                    foreach (GameCollision col in collisions)
                    {
                        // A ball against an arena face or a wall, with either object in A or B.
                        if (((col.A == OBJTYPE.DODGEBALL) && ((col.B == OBJTYPE.ARENAFACE)
                            || (col.B == OBJTYPE.WALL))) || ((col.B == OBJTYPE.DODGEBALL)
                            && ((col.A == OBJTYPE.ARENAFACE) || (col.A == OBJTYPE.WALL))))
                        {
                            Dodgeball d;
                            if (col.A == OBJTYPE.DODGEBALL)
                            {
                                d = col.A_Owner as Dodgeball;
                            }
                            else
                            {
                                d = col.B_Owner as Dodgeball;
                            }

                            // A ball must have been live for at least 250 ms before touching a
                            // surface ends its live state. A surface touched sooner leaves it
                            // live.
                            TimeSpan minTimeLive = new TimeSpan(0, 0, 0, 0, 250);

                            if (d.Live && (d.TimeLive >= minTimeLive))
                            {
                                d.Live = false;
                            }

                            // The bounce sound plays for every ball-surface contact, whether or
                            // not the ball was live.
                            if (options.SoundEnabled)
                            {
                                sounds.Add(SoundEngine.PlayCue("bounce2"));
                            }
                        }

                        // A ball against a player, in either order.
                        if (((col.A == OBJTYPE.DODGEBALL) && (col.B == OBJTYPE.PLAYER)) ||
                            ((col.A == OBJTYPE.PLAYER) && (col.B == OBJTYPE.DODGEBALL)))
                        {
                            Dodgeball d;
                            if (col.A == OBJTYPE.DODGEBALL)
                            {
                                d = col.A_Owner as Dodgeball;
                            }
                            else
                            {
                                d = col.B_Owner as Dodgeball;
                            }

                            Player p;
                            if (col.A == OBJTYPE.PLAYER)
                            {
                                p = col.A_Owner as Player;
                            }
                            else
                            {
                                p = col.B_Owner as Player;
                            }

                            // Only a live ball thrown by the other team can be caught or score a
                            // hit. A live ball from a teammate has no effect here and is not
                            // picked up below.
                            if (d.Live && (d.LastThrownBy.Team != p.Team))
                            {
                                // A catch puts the thrower out, kills the ball, gives it to the
                                // catcher, and brings back the first benched teammate of the
                                // catcher.
                                if (p.IsCatching)
                                {
                                    d.LastThrownBy.IsPlaying = false;
                                    d.Live = false;
                                    p.PickUpBall(d);

                                    // The returning player stands at z = -160 in the catcher's
                                    // half, with the same yaw that team gets at kickoff.
                                    if (p.Team == Team.red)
                                    {
                                        foreach (Player red in teamRed)
                                        {
                                            if (!red.IsPlaying)
                                            {
                                                red.IsPlaying = true;
                                                red.Position = new Vector3(-250, -3, -160);
                                                red.Yaw = MathHelper.ToRadians(90f);
                                                break;
                                            }
                                        }
                                    }
                                    if (p.Team == Team.blue)
                                    {
                                        foreach (Player blue in teamBlue)
                                        {
                                            if (!blue.IsPlaying)
                                            {
                                                blue.IsPlaying = true;
                                                blue.Position = new Vector3(250, -3, -160);
                                                blue.Yaw = MathHelper.ToRadians(-90f);
                                                break;
                                            }
                                        }
                                    }
                                    if (options.SoundEnabled)
                                    {
                                        sounds.Add(SoundEngine.PlayCue("pop"));
                                        sounds.Add(SoundEngine.PlayCue("nicecatch"));
                                    }
                                }
                                else if (!p.IsBlocking)
                                {
                                    if (options.SoundEnabled)
                                    {
                                        sounds.Add(SoundEngine.PlayCue("pop"));
                                    }
                                    // Not catching and not blocking means a hit: the target is out
                                    // and the ball dies. A blocking target skips this branch, so
                                    // the ball stays live.
                                    p.IsPlaying = false;
                                    d.Live = false;
                                }
                            }

                            // Any ball that is not live when it touches a player, including one
                            // just caught or one that just scored a hit, goes to that player.
                            if (!d.Live)
                            {
                                p.PickUpBall(d);
                            }
                        }
                    }
                }

                // Called only after this frame's collision list has been read.
                collisionHandler.Update(gameTime);

                // Finished cues are gathered first and removed in a second pass, because removing
                // from sounds inside its own foreach would throw.
                List<Cue> removeCues = new List<Cue>();
                foreach (Cue cue in sounds)
                {
                    if (!cue.IsPlaying)
                    {
                        removeCues.Add(cue);
                    }
                }

                foreach (Cue cue in removeCues)
                {
                    sounds.Remove(cue);
                }

                // Both flags start true, and any playing player clears the flag for its team. One
                // loop bound serves both lists because both teams have numPlayers members.
                teamRedEliminated = true;
                teamBlueEliminated = true;
                for (int i = 0; i < teamRed.Count; i++)
                {
                    if (teamRed[i].IsPlaying)
                    {
                        teamRedEliminated = false;
                    }
                    if (teamBlue[i].IsPlaying)
                    {
                        teamBlueEliminated = false;
                    }
                }

                // The match ends on time-out, or when either team has no one left playing.
                if ((matchLength == TimeSpan.Zero) || teamRedEliminated ||
                    teamBlueEliminated)
                {
                    Team winner;

                    // Red is checked first, so if both teams empty in the same frame, blue is
                    // named the winner.
                    if (teamRedEliminated)
                    {
                        winner = Team.blue;
                    }
                    else if (teamBlueEliminated)
                    {
                        winner = Team.red;
                    }
                    else
                    {
                        // On time-out the team with more players still in wins, so 3 red against 2
                        // blue gives red; equal counts give Team.both.
                        int redCount = 0;
                        int blueCount = 0;
                        for (int i = 0; i < numPlayers; i++)
                        {
                            if (teamBlue[i].IsPlaying)
                            {
                                blueCount++;
                            }
                            if (teamRed[i].IsPlaying)
                            {
                                redCount++;
                            }
                        }

                        if (redCount > blueCount)
                        {
                            winner = Team.red;
                        }
                        else if (blueCount > redCount)
                        {
                            winner = Team.blue;
                        }
                        else
                        {
                            winner = Team.both;
                        }
                    }

                    // Rumble is stopped on both pads so a charged throw does not keep vibrating
                    // behind the win screen.
                    GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
                    GamePad.SetVibration(PlayerIndex.Two, 0.0f, 0.0f);

                    // The transition-off time is set to two seconds before the WinScreen is added,
                    // and that screen receives this screen.
                    TransitionOffTime = new TimeSpan(0, 0, 2);
                    ScreenManager.AddScreen(new WinScreen(winner, this));
                }
            }

            // base.Update runs every frame, focused or not, so screen transitions keep
            // progressing.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Renders the split screen: each half draws the whole scene through its own camera plus
        /// its HUD. The glass is then drawn over both halves, and the shared clock across the full
        /// back buffer.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsEngine.Device.Clear(Color.Black);

            // While exiting, only the black clear happens.
            if (IsExiting)
            {
                return;
            }

            // draw each viewport and its hud
            for (int i = 0; i <= 1; i++)
            {
                // Every scene object is drawn once per viewport with that viewport's camera, so
                // the scene is rendered twice per frame.
                GraphicsEngine.Device.Viewport = ports[i];

                for (int j = 0; j < teamBlue.Count; j++)
                {
                    teamBlue[j].Render3D(cameras[i], gameTime);
                }
                for (int j = 0; j < teamRed.Count; j++)
                {
                    teamRed[j].Render3D(cameras[i], gameTime);
                }
                for (int j = 0; j < balls.Count; j++)
                {
                    balls[j].Render3D(cameras[i], gameTime);
                }

                arena.Render3D(cameras[i], gameTime);
                court.Render3D(cameras[i], gameTime);

                indicators[0].Render3D(cameras[i], gameTime);
                indicators[1].Render3D(cameras[i], gameTime);

                // Each HUD shows its own team and the player its half controls.
                GraphicsEngine.Screen.Begin();
                huds[i].Draw(gameTime, ports[i], controlledPlayers[i]);
                GraphicsEngine.Screen.End();

                // Restores the device state that the 2D pass changed, before the next 3D pass or
                // the glass.
                GraphicsEngine.RestoreRenderState();
            }

            // draws the glass of the arena
            GraphicsEngine.Device.BlendState = glassBlend;
            // Glass is drawn after both opaque passes so the additive blend has the court and
            // players beneath it. The space venue skips it.
            GraphicsEngine.Device.Viewport = viewOne;
            if (options.Venue != "space")
            {
                glass.Render3D(cameraBlue, gameTime);
            }
            GraphicsEngine.Device.Viewport = viewTwo;
            if (options.Venue != "space")
            {
                glass.Render3D(cameraRed, gameTime);
            }
            // Opaque must be restored, or the next frame's 3D passes would also blend additively.
            GraphicsEngine.Device.BlendState = BlendState.Opaque;
            
            // draw the shared HUD items
            GraphicsEngine.Device.Viewport = viewDefault;
            // The clock is drawn in the full back buffer so it can straddle the split.
            GraphicsEngine.Screen.Begin();
            // Shows minutes:seconds:hundredths. Milliseconds are padded to three digits and cut to
            // two: 1 min 5 s 347 ms reads 01:05:34, and 3 s 50 ms reads 00:03:05.
            time.Render2D(matchLength.Minutes.ToString().PadLeft(2, '0')
                + ":" + matchLength.Seconds.ToString().PadLeft(2, '0')
                + ":" + matchLength.Milliseconds.ToString().PadLeft(3, '0').Remove(2), gameTime);
            GraphicsEngine.Screen.End();

            GraphicsEngine.RestoreRenderState();
        }


        /// <summary>
        /// Turns each pad's state into command flags on controlledPlayers[i], then applies look
        /// input to that player's yaw and that camera's pitch, and sets rumble. Index i is both the
        /// pad index and the team slot, so pad one drives blue and pad two drives red.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            for (int i = 0; i < controlledPlayers.Length; ++i)
            {
                if (input == null)
                    throw new ArgumentNullException("input");

                // Look up inputs for dialog exit
                if (input.PauseGame)
                {
                    // Pausing returns at once, so the rest of this frame's input and rumble
                    // updates are skipped.
                    ScreenManager.AddScreen(new PauseMenuScreen());
                    return;
                }

                float yaw;
                float pitch;

                if (controlMode == ControlMode.KeyboardMouse)
                {
                    yaw = input.CurrentMouseState.X - input.LastMouseState.X;
                    pitch = input.CurrentMouseState.Y - input.LastMouseState.Y;

                    if (input.CurrentKeyboardState.IsKeyDown(Keys.W))
                    {
                        if (input.CurrentKeyboardState.IsKeyDown(Keys.LeftShift))
                        {
                            controlledPlayers[i].Commands[(int)CommandType.WalkForward] = true;
                        }
                        else
                        {
                            controlledPlayers[i].Commands[(int)CommandType.RunForward] = true;
                        }
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.S))
                    {
                        if (input.CurrentKeyboardState.IsKeyDown(Keys.LeftShift))
                        {
                            controlledPlayers[i].Commands[(int)CommandType.WalkBackward] = true;
                        }
                        else
                        {
                            controlledPlayers[i].Commands[(int)CommandType.RunBackward] = true;
                        }
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.A))
                    {
                        if (input.CurrentKeyboardState.IsKeyDown(Keys.LeftShift))
                        {
                            controlledPlayers[i].Commands[(int)CommandType.WalkLeft] = true;
                        }
                        else
                        {
                            controlledPlayers[i].Commands[(int)CommandType.RunLeft] = true;
                        }
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.D))
                    {
                        if (input.CurrentKeyboardState.IsKeyDown(Keys.LeftShift))
                        {
                            controlledPlayers[i].Commands[(int)CommandType.WalkRight] = true;
                        }
                        else
                        {
                            controlledPlayers[i].Commands[(int)CommandType.RunRight] = true;
                        }
                    }
                    if (input.CurrentKeyboardState.GetPressedKeys().Length == 0)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.DoNothing] = true;
                    }
                    if (input.MouseRightClicked())
                    {
                        if (smarts[i].AImode == Mode.Attack)
                        {
                            smarts[i].SetBalanced();
                            huds[i].mode = (int)Mode.Balanced;
                        }
                        else if (smarts[i].AImode == Mode.Balanced)
                        {
                            smarts[i].SetDefend();
                            huds[i].mode = (int)Mode.Defend;
                        }
                        else if (smarts[i].AImode == Mode.Defend)
                        {
                            smarts[i].SetAttack();
                            huds[i].mode = (int)Mode.Attack;
                        }
                    }
                    if (input.IsNewKeyPress(Keys.Q))
                    {
                        controlledPlayers[i].Commands[(int)CommandType.SwitchControlledPlayerLeft] = true;
                    }
                    if (input.IsNewKeyPress(Keys.E))
                    {
                        controlledPlayers[i].Commands[(int)CommandType.SwitchControlledPlayerRight] = true;
                    }
                    if (input.IsNewKeyPress(Keys.Space))
                    {
                        controlledPlayers[i].Commands[(int)CommandType.Dodge] = true;
                    }
                    if (input.CurrentMouseState.LeftButton == ButtonState.Pressed)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.ChargeThrow] = true;
                    }
                    input.ResetMousePosition();
                }
                else
                {
                    GamePadState currentState;
                    GamePadState lastState;
                    float sensitivity;

                    // The previous state is used for edge detection: shoulder, B and Y act only on
                    // the frame they go from released to pressed.
                    currentState = input.CurrentGamePadState[(PlayerIndex)i];
                    lastState = input.LastGamePadState[(PlayerIndex)i];
                    
                    // Each pad has its own sensitivity: low gives 10, medium 20, anything else 30.
                    if (i == 0 && options.Sensitivity1 == "low" ||
                        i == 1 && options.Sensitivity2 == "low")
                    {
                        sensitivity = 10.0f;
                    }
                    else if (i == 0 && options.Sensitivity1 == "medium" ||
                        i == 1 && options.Sensitivity2 == "medium")
                    {
                        sensitivity = 20.0f;
                    }
                    else
                    {
                        sensitivity = 30.0f;
                    }

                    yaw = currentState.ThumbSticks.Right.X * sensitivity;

                    // Inverted look flips only the sign of pitch.
                    if (i == 0 && options.InvertYAxis1 || i == 1 && options.InvertYAxis2)
                    {
                        pitch = currentState.ThumbSticks.Right.Y * -sensitivity;
                    }
                    else
                    {
                        pitch = currentState.ThumbSticks.Right.Y * sensitivity;
                    }

                    // The stick has a dead zone inside ±0.1. From 0.1 up to 0.7 the player walks,
                    // and beyond 0.7 the player runs. Positive X maps to the right commands and
                    // negative X to the left ones.
                    if (currentState.ThumbSticks.Left.Y >= 0.1 && currentState.ThumbSticks.Left.Y <= 0.7)
                    {
                        // Exactly 0.7 still walks, and only values above it run. X and Y are
                        // tested separately, so a diagonal sets both a forward or backward command
                        // and a sideways one, and UpdatePlayers applies both.
                        controlledPlayers[i].Commands[(int)CommandType.WalkForward] = true;
                    }
                    else if (currentState.ThumbSticks.Left.Y > 0.7)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.RunForward] = true;
                    }
                    if (currentState.ThumbSticks.Left.Y <= -0.1 && currentState.ThumbSticks.Left.Y >= -0.7)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.WalkBackward] = true;
                    }
                    else if (currentState.ThumbSticks.Left.Y < -0.7)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.RunBackward] = true;
                    }
                    if (currentState.ThumbSticks.Left.X >= 0.1 && currentState.ThumbSticks.Left.X <= 0.7)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.WalkRight] = true;
                    }
                    else if (currentState.ThumbSticks.Left.X > 0.7)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.RunRight] = true;
                    }
                    if (currentState.ThumbSticks.Left.X <= -0.1 && currentState.ThumbSticks.Left.X >= -0.7)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.WalkLeft] = true;
                    }
                    else if (currentState.ThumbSticks.Left.X < -0.7)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.RunLeft] = true;
                    }
                    // Idle only when both axes are inside the dead zone.
                    if (currentState.ThumbSticks.Left.X < 0.1 && currentState.ThumbSticks.Left.X > -0.1 &&
                        currentState.ThumbSticks.Left.Y < .1 && currentState.ThumbSticks.Left.Y > -0.1)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.DoNothing] = true;
                    }
                    // Switching needs a fresh press of a shoulder button, so holding one does not
                    // cycle through the team every frame.
                    if (currentState.Buttons.LeftShoulder == ButtonState.Pressed &&
                        lastState.Buttons.LeftShoulder == ButtonState.Released)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.SwitchControlledPlayerLeft] = true;
                    }
                    if (currentState.Buttons.RightShoulder == ButtonState.Pressed &&
                        lastState.Buttons.RightShoulder == ButtonState.Released)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.SwitchControlledPlayerRight] = true;
                    }
                    // Dodge follows the held button, not a fresh press. UpdatePlayers starts a
                    // dodge only if a sideways command is also set.
                    if (currentState.Buttons.X == ButtonState.Pressed)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.Dodge] = true;
                    }
                    // Charging needs the right trigger at least half down and is refused while
                    // blocking.
                    if (currentState.Triggers.Right >= 0.5f && !controlledPlayers[i].IsBlocking)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.ChargeThrow] = true;
                    }
                    // A catch needs empty hands, a fresh B press, and the player's CanCatch.
                    if (currentState.Buttons.B == ButtonState.Pressed &&
                        controlledPlayers[i].CarriedBall == null)
                    {
                        if (lastState.Buttons.B == ButtonState.Released && controlledPlayers[i].CanCatch)
                        {
                            controlledPlayers[i].Commands[(int)CommandType.Catch] = true;
                        }
                    }
                    // Blocking needs the left trigger half down, a carried ball and no charge
                    // built up. IsBlocking is rewritten from input every frame, so releasing the
                    // trigger ends the block.
                    if (currentState.Triggers.Left >= 0.5f &&
                        controlledPlayers[i].CarriedBall != null &&
                        controlledPlayers[i].Charge == 0.0f)
                    {
                        controlledPlayers[i].Commands[(int)CommandType.Block] = true;
                        controlledPlayers[i].IsBlocking = true;
                    }
                    else
                    {
                        controlledPlayers[i].IsBlocking = false;
                    }
                    // Y cycles that team's AI mode Attack, Balanced, Defend, back to Attack, and
                    // shows it on that half's HUD. It then clears each teammate's ball choice,
                    // target, timers, move direction and AttackInBalanced.
                    if ((currentState.Buttons.Y == ButtonState.Pressed) &&
                        (lastState.Buttons.Y == ButtonState.Released))
                    {
                        if (smarts[i].AImode == Mode.Attack)
                        {
                            smarts[i].SetBalanced();
                            huds[i].mode = (int)Mode.Balanced;
                        }
                        else if (smarts[i].AImode == Mode.Balanced)
                        {
                            smarts[i].SetDefend();
                            huds[i].mode = (int)Mode.Defend;
                        }
                        else if (smarts[i].AImode == Mode.Defend)
                        {
                            smarts[i].SetAttack();
                            huds[i].mode = (int)Mode.Attack;
                        }
                        // Pad one resets the blue team, pad two the red team.
                        if (i == 0)
                        {
                            for (int j = 0; j < teamBlue.Count; j++)
                            {
                                teamBlue[j].whichBall = -1;
                                teamBlue[j].whichTarget = -1;
                                teamBlue[j].AItimer = TimeSpan.Zero;
                                teamBlue[j].MoveTimer = TimeSpan.Zero;
                                teamBlue[j].moveDir = -1;
                                teamBlue[j].AttackInBalanced = false;
                            }
                        }
                        else
                        {
                            for (int j = 0; j < teamRed.Count; j++)
                            {
                                teamRed[j].whichBall = -1;
                                teamRed[j].whichTarget = -1;
                                teamRed[j].AItimer = TimeSpan.Zero;
                                teamRed[j].MoveTimer = TimeSpan.Zero;
                                teamRed[j].moveDir = -1;
                                teamRed[j].AttackInBalanced = false;
                            }
                        }
                    }
                }

                // Look input scales with elapsed milliseconds, so turning speed does not depend on
                // frame rate. Pitch is clamped to ±maxPitch, while yaw has no limit.
                controlledPlayers[i].Yaw -= yaw * cameraRotationSpeed * gameTime.ElapsedGameTime.Milliseconds;
                cameras[i].Pitch = MathHelper.Clamp(cameras[i].Pitch +
                    pitch * cameraRotationSpeed * gameTime.ElapsedGameTime.Milliseconds,
                    -maxPitch, maxPitch);

                // While the right trigger is held with a ball, rumble grows with charge. The left
                // motor never drops below 0.12 (any charge under 48 gives 0.12), and charge 100
                // gives 0.25 and 0.3. Without a ball, or while blocking, rumble is stopped.
                if (controlledPlayers[i].CarriedBall != null && !controlledPlayers[i].IsBlocking)
                {
                    if (input.CurrentGamePadState[(PlayerIndex)i].Triggers.Right >= 0.5f)
                    {
                        GamePad.SetVibration((PlayerIndex)i, Math.Max(0.12f, controlledPlayers[i].Charge * 0.0025f), controlledPlayers[i].Charge * 0.003f);
                    }
                }
                else
                {
                    GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                }
            }
        }

        /// <summary>
        /// Moves the blue or red control index forward to the next playing teammate, wrapping from
        /// last to first, stores that player in controlledPlayers and returns it; the caller moves
        /// the camera. With no teammate playing it returns current unchanged, which also keeps the
        /// do-while below from looping forever.
        /// </summary>
        public Player ControlNextPlayer(Player current)
        {
            if (current.Team == Team.blue)
            {
                bool anyPlaying = false;
                foreach (Player p in teamBlue)
                {
                    if (p.IsPlaying)
                    {
                        anyPlaying = true;
                    }
                }

                if (!anyPlaying)
                {
                    return current;
                }

                // The index always moves at least one step, so if current is the only one playing,
                // the loop wraps all the way round back to it. With three players at index 2, it
                // goes to 0, then on to 1 if player 0 is benched.
                do
                {
                    if (blueIndex == teamBlue.Count - 1)
                    {
                        blueIndex = 0;
                    }
                    else
                    {
                        blueIndex++;
                    }
                } while (!teamBlue[blueIndex].IsPlaying);
                current = teamBlue[blueIndex];
                controlledPlayers[0] = current;
                return current;
            }
            else
            {
                bool anyPlaying = false;
                foreach (Player p in teamRed)
                {
                    if (p.IsPlaying)
                    {
                        anyPlaying = true;
                    }
                }

                if (!anyPlaying)
                {
                    return current;
                }

                do
                {
                    if (redIndex == teamRed.Count - 1)
                    {
                        redIndex = 0;
                    }
                    else
                    {
                        redIndex++;
                    }
                } while (!teamRed[redIndex].IsPlaying);
                current = teamRed[redIndex];
                controlledPlayers[1] = current;
                return current;
            }
        }

        /// <summary>
        /// Same as ControlNextPlayer but steps backward, wrapping from index 0 to the last player.
        /// </summary>
        public Player ControlPreviousPlayer(Player current)
        {
            if (current.Team == Team.blue)
            {
                bool anyPlaying = false;
                foreach (Player p in teamBlue)
                {
                    if (p.IsPlaying)
                    {
                        anyPlaying = true;
                    }
                }

                if (!anyPlaying)
                {
                    return current;
                }

                // With three players at index 0, the index goes to 2, then on to 1 if player 2 is
                // benched.
                do
                {
                    if (blueIndex == 0)
                    {
                        blueIndex = teamBlue.Count - 1;
                    }
                    else
                    {
                        blueIndex--;
                    }
                } while (!teamBlue[blueIndex].IsPlaying);
                current = teamBlue[blueIndex];
                controlledPlayers[0] = current;
                return current;
            }
            else
            {
                bool anyPlaying = false;
                foreach (Player p in teamRed)
                {
                    if (p.IsPlaying)
                    {
                        anyPlaying = true;
                    }
                }

                if (!anyPlaying)
                {
                    return current;
                }

                do
                {
                    if (redIndex == 0)
                    {
                        redIndex = teamRed.Count - 1;
                    }
                    else
                    {
                        redIndex--;
                    }
                } while (!teamRed[redIndex].IsPlaying);
                current = teamRed[redIndex];
                controlledPlayers[1] = current;
                return current;
            }
        }

        /// <summary>
        /// Lines up blue at x = 250 and red at x = -250, starting at z = -100 and stepping 50
        /// apart, so five players stand at z = -100, -50, 0, 50 and 100. Blue gets a yaw of -90
        /// degrees and red 90 degrees.
        /// </summary>
        public void SetInitialPlayerPositions()
        {
            Vector3 blueInitPos = new Vector3(250, -3, -100);
            for (int i = 0; i < teamBlue.Count; i++)
            {
                teamBlue[i].Position = blueInitPos;
                teamBlue[i].Yaw = MathHelper.ToRadians(-90);
                blueInitPos += new Vector3(0, 0, 50);
            }

            Vector3 redInitPos = new Vector3(-250, -3, -100);
            for (int i = 0; i < teamRed.Count; i++)
            {
                teamRed[i].Position = redInitPos;
                teamRed[i].Yaw = MathHelper.ToRadians(90);
                redInitPos += new Vector3(0, 0, 50);
            }
        }

        /// <summary>
        /// Stops every tracked cue at once, music included, before handing off to the base class.
        /// </summary>
        public override void ExitScreen()
        {
            foreach (Cue cue in sounds)
            {
                cue.Stop(AudioStopOptions.Immediate);
            }

            GraphicsEngine.Device.Clear(Color.Black);
            base.ExitScreen();
        }

        /// <summary>
        /// Applies one player's command flags for this frame, in this order: bench the player if
        /// out; move and animate unless dodging, catching or blocking; carry on an active dodge;
        /// handle control switches; then charge or release a throw. Update calls it for every
        /// player on both teams.
        /// </summary>
        public void UpdatePlayers(Player p, GameTime gameTime)
        {
            // Bench seats lie at z = -205, outside the ±170 court bounds; red uses the same seats
            // mirrored to negative x. They are indexed by p.ID, so only IDs 0 to 4 have a seat.
            Vector3[] benchPositions = new Vector3[]
            {
                new Vector3(120, 0, -205),
                new Vector3(150, 0, -205),
                new Vector3(180, 0, -205),
                new Vector3(210, 0, -205),
                new Vector3(240, 0, -205),
            };

            // The player's facing turned by 180 degrees. Forward and Right are transformed by it
            // to get world directions for moves, dodges and throws.
            Matrix rotation = Matrix.CreateRotationY(p.Yaw
                + MathHelper.ToRadians(180));
            // Runs on every frame a player is out, so a benched player stays pinned to the seat.
            if (!p.IsPlaying)
            {
                // A ball held by a player who is out is released, and its rigid body is enabled so
                // physics moves it again.
                if (p.CarriedBall != null)
                {
                    Dodgeball d = p.CarriedBall;
                    p.ReleaseBall();
                    d.CollisionSphere.RigidBody.SetEnabled(true);
                }

                if (p.Team == Team.blue)
                {
                    // If the player going out is the one this pad controls, the camera moves to
                    // the previous playing teammate. With none left, ControlPreviousPlayer returns
                    // p, and the camera is reattached to p.
                    if (p == controlledPlayers[0])
                    {
                        Camera c = p.AttachedCamera;
                        p.DetachCamera();
                        Player newPlayer = ControlPreviousPlayer(p);
                        newPlayer.AttachCamera(c);
                    }
                    Vector3 newPos = benchPositions[p.ID];
                    p.Position = newPos;
                    p.Yaw = MathHelper.ToRadians(0);
                }
                else
                {
                    if (p == controlledPlayers[1])
                    {
                        Camera c = p.AttachedCamera;
                        p.DetachCamera();
                        Player newPlayer = ControlPreviousPlayer(p);
                        newPlayer.AttachCamera(c);
                    }
                    Vector3 newPos = benchPositions[p.ID];
                    newPos.X = -newPos.X;
                    p.Position = newPos;
                    p.Yaw = MathHelper.ToRadians(0);
                }

            }

            //we can't do anything while we're dodging or catching
            if (!p.Dodging && !p.IsCatching && !p.IsBlocking)
            {
                // Each movement flag moves the player separately by speed times elapsed
                // milliseconds along the rotated direction. A step that would leave the team's
                // half is dropped and leaves the animation unchanged. When several flags are set,
                // the later one decides the animation, so WalkForward with WalkRight shows
                // strafeRight.
                if (p.Commands[(int)CommandType.WalkForward] == true)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(Vector3.Forward,
                        rotation) * cameraWalkSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                        p.LowerAnimationState = LowerAnimationState.walkForward;
                        p.UpperAnimationState = UpperAnimationState.ready;
                    }
                }
                if (p.Commands[(int)CommandType.WalkBackward] == true)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(-Vector3.Forward,
                        rotation) * cameraWalkSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                        p.LowerAnimationState = LowerAnimationState.walkBackward;
                        p.UpperAnimationState = UpperAnimationState.ready;
                    }
                }
                if (p.Commands[(int)CommandType.WalkLeft] == true)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(-Vector3.Right,
                        rotation) * cameraWalkSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                        p.LowerAnimationState = LowerAnimationState.strafeLeft;
                        p.UpperAnimationState = UpperAnimationState.ready;
                    }
                }
                if (p.Commands[(int)CommandType.WalkRight] == true)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(Vector3.Right,
                        rotation) * cameraWalkSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                        p.LowerAnimationState = LowerAnimationState.strafeRight;
                        p.UpperAnimationState = UpperAnimationState.ready;
                    }
                }
                // Running uses cameraRunSpeed, 0.1 units per ms instead of 0.03.
                if (p.Commands[(int)CommandType.RunForward] == true)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(Vector3.Forward,
                        rotation) * cameraRunSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                        p.LowerAnimationState = LowerAnimationState.runForward;
                        p.UpperAnimationState = UpperAnimationState.ready;
                    }
                }
                if (p.Commands[(int)CommandType.RunBackward] == true)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(-Vector3.Forward,
                        rotation) * cameraRunSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                        p.LowerAnimationState = LowerAnimationState.runBackward;
                        p.UpperAnimationState = UpperAnimationState.ready;
                    }
                }
                if (p.Commands[(int)CommandType.RunLeft] == true)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(-Vector3.Right,
                        rotation) * cameraRunSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                        p.LowerAnimationState = LowerAnimationState.strafeLeft;
                        p.UpperAnimationState = UpperAnimationState.ready;
                    }
                }
                if (p.Commands[(int)CommandType.RunRight] == true)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(Vector3.Right,
                        rotation) * cameraRunSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                        p.LowerAnimationState = LowerAnimationState.strafeRight;
                        p.UpperAnimationState = UpperAnimationState.ready;
                    }
                }
                // DoNothing is checked after the movement flags, so an idle flag overrides any
                // movement animation set in the same frame.
                if (p.Commands[(int)CommandType.DoNothing] == true)
                {
                    //we're idle, so play the idle animation
                    p.LowerAnimationState = LowerAnimationState.idle;
                    p.UpperAnimationState = UpperAnimationState.idle;
                }
                // A dodge needs a sideways command in the same frame and no ChargeThrow; with no
                // side set, nothing happens. Once Dodging is set, the branch above is skipped
                // until the dodge ends.
                if (p.Commands[(int)CommandType.Dodge] == true && p.Commands[(int)CommandType.ChargeThrow] == false)
                {
                    if (p.Commands[(int)CommandType.RunLeft] == true || p.Commands[(int)CommandType.WalkLeft] == true)
                    {
                        p.Dodging = true;
                        p.UpperAnimationState = UpperAnimationState.dodgeLeft;
                        p.LowerAnimationState = LowerAnimationState.dodgeLeft;
                    }
                    else if (p.Commands[(int)CommandType.RunRight] == true || p.Commands[(int)CommandType.WalkRight] == true)
                    {
                        p.Dodging = true;
                        p.UpperAnimationState = UpperAnimationState.dodgeRight;
                        p.LowerAnimationState = LowerAnimationState.dodgeRight;
                    }
                }
                // Catch sets the catch animation and calls p.Catch; the collision rules in Update
                // then read p.IsCatching.
                if (p.Commands[(int)CommandType.Catch] == true)
                {
                    p.UpperAnimationState = UpperAnimationState.catchBall;
                    p.LowerAnimationState = LowerAnimationState.catchBall;
                    p.Catch();
                }
            }
            else if (p.Dodging)
            {
                // The dodge moves at 0.2 units per ms (3.2 per 16 ms frame) toward the side its
                // lower animation names. Any state other than dodgeLeft moves right.
                if (p.LowerAnimationState == LowerAnimationState.dodgeLeft)
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(
                        -Vector3.Right, rotation) *
                        cameraDodgeSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                    }
                }
                else
                {
                    Vector3 newPosition = p.Position + Vector3.Transform(
                        Vector3.Right, rotation) *
                        cameraDodgeSpeed * gameTime.ElapsedGameTime.Milliseconds;
                    if (PlayerWithinBounds(p, newPosition))
                    {
                        p.Position = newPosition;
                    }
                }

                // The dodge ends only when the upper animation reports it is done.
                if (p.CurrentUpperAnimationIsDone())
                {
                    p.Dodging = false;
                }
            }
            else if (!p.IsCatching && p.IsBlocking)
            {
                // Blocking only sets animations here. The collision rule in Update reads
                // IsBlocking to spare the player from a hit.
                if (p.Commands[(int)CommandType.Block] == true)
                {
                    p.UpperAnimationState = UpperAnimationState.blockBall;
                    p.LowerAnimationState = LowerAnimationState.blockBall;
                }
            }

            // This part is up here so we don't have to wait for the throw animation to switch
            if (p.Commands[(int)CommandType.SwitchControlledPlayerLeft] == true)
            {
                // Switching moves the camera from p to the chosen teammate. Once p holds no
                // camera, Update's AI check drives it.
                Camera prevCam = p.AttachedCamera;
                p.DetachCamera();
                Player newPlayer = ControlPreviousPlayer(p);
                newPlayer.AttachCamera(prevCam);
            }
            if (p.Commands[(int)CommandType.SwitchControlledPlayerRight] == true)
            {
                Camera prevCam = p.AttachedCamera;
                p.DetachCamera();
                Player newPlayer = ControlNextPlayer(p);
                newPlayer.AttachCamera(prevCam);
            }
            
            //if we're carrying a ball, we should be trying to throw it
            if (p.CarriedBall != null)
            {
                // While ChargeThrow is held, StartCharge is called each frame. Releasing it with
                // any charge built up throws the ball.
                if (p.Commands[(int)CommandType.ChargeThrow] == true)
                {
                    p.StartCharge();
                    p.UpperAnimationState = UpperAnimationState.chargeThrow;
                }
                else
                {
                    if (p.Charge > 0.0f)
                    {
                        p.UpperAnimationState = UpperAnimationState.releaseThrow;
                        Dodgeball ball = p.CarriedBall;
                        p.ReleaseBall();
                        // Before the impulse, the ball is moved to the top of the player's model,
                        // 10 units in front along the player's facing.
                        ball.MoveBall(p.Position + p.TopOfModelOffset + Vector3.Transform(
                            Vector3.Forward, rotation) * 10);
                        Camera cam = p.AttachedCamera;
                        //takes in the direction the camera is facing and increases the y
                        //value by lessing the vector. then adds the original vector
                        Vector3 thrown;
                        // A player holding a camera throws along the camera's view; a player
                        // without one throws along its body facing. Either way, adding Up/10 tilts
                        // the direction slightly upward.
                        if (cam != null)
                        {
                            thrown = (cam.Forward) 
                                + Vector3.Up / 10;
                        }
                        else
                        {
                            thrown = Vector3.Transform(Vector3.Forward, rotation) 
                                + Vector3.Up / 10;
                        }
                        // Live and LastThrownBy are the values Update's collision rules read to
                        // decide hits and catches.
                        ball.Live = true;
                        ball.LastThrownBy = p;
                        // The impulse is thrown times (70 × Charge + 3000), so even a tiny charge
                        // gets the 3000 base; Charge 10 gives 3700.
                        ball.CollisionSphere.RigidBody.ApplyForceImpulse(thrown * 70 * p.Charge + 3000 * thrown);
                        p.EndCharge();

                        if (options.SoundEnabled)
                        {
                            sounds.Add(SoundEngine.PlayCue("swing"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps each team in its own half: blue needs 0 &lt; x &lt; 350, red needs -350 &lt; x
        /// &lt; 0, and both need -170 &lt; z &lt; 170. The limits are strict, so a step landing
        /// exactly on x = 0 is refused. Only the end point is tested: a blue player at x = 349.5
        /// running 1.6 units in +x would land at 351.1 and is refused.
        /// </summary>
        public bool PlayerWithinBounds(Player p, Vector3 newPosition)
        {
            int x = 350;
            int z = 170;

            if (p.Team == Team.blue)
            {
                return (newPosition.X < x && newPosition.X > 0) && 
                    (newPosition.Z < z && newPosition.Z > -z);
            }
            else
            {
                return (newPosition.X > -x && newPosition.X < 0) &&
                    (newPosition.Z < z && newPosition.Z > -z);
            }
        }
    }
}
