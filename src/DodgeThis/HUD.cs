/*
 * Draws one player's heads-up display: the AI mode label and action text, a centred target, a ball
 * icon while the player holds a ball, a throw charge bar, a catch or cooldown bar, and a column of
 * team status icons. The constructor builds every sprite and loads the options and charge bar
 * texture once. Update should run before Draw each frame, because it sets hasBall, the catch bar's
 * scale and tint, and each icon's active or inactive state from the current player and team. Draw
 * reads that state plus the player's Charge and catch timers, and places elements from the
 * viewport it is given, so each viewport lays out by its own width and height.
 */
using System.Collections.Generic;
using BallsEngine.Graphics;
using BallsEngine.GameObjects2D;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DodgeThis
{
    class HUD
    {
        #region Members
        private Sprite cross;
        private Sprite target;
        private Sprite ballIndicator;

        /// <summary>
        /// The font for the game mode
        /// </summary>
        private Font AImode;

        /// <summary>
        /// Font for AI action
        /// </summary>
        private Font action;

        /// <summary>
        /// The texture to turn into the ChargeBar
        /// </summary>
        private Texture2D mChargeBar;

        /// <summary>
        /// The bar showing the catch time and the catch cooldown.
        /// </summary>
        private Sprite catchBar;

        /// <summary>
        /// True if the player is holding the ball.
        /// </summary>
        private bool hasBall;

        /// <summary>
        /// These stay up to denote players who are active.
        /// </summary>
        private Sprite[] playersOnTeam;

        /// <summary>
        /// Sees number of players, music, ai level, etc.
        /// </summary>
        private Options options;

        /// <summary>
        /// says what mode the ai is
        /// </summary>
        public int mode;        
        #endregion


        /// <summary>
        /// The options are loaded before the icons because the status icon array is sized from
        /// options.NumberOfPlayers. Update indexes that array by team position, so it expects the
        /// team list to hold no more players than that saved count.
        /// </summary>
        public HUD()
        {
            // A value outside Mode draws the "AI Mode:" label with no action text.
            mode = (int)Mode.Balanced;
            options = new Options();
            options.Load();


            AImode = new Font("testFont");
            // Places the label at 87.5% of the screen width, e.g. x = 1120 on a 1280-wide screen.
            // Draw recomputes this from the viewport every frame.
            AImode.Position = new Vector2(GraphicsEngine.Width * 0.875f, 0);
            AImode.Tint = Color.Blue;

            action = new Font("testFont");
            action.Tint = Color.Blue;
            
            cross = new Sprite();

            Animation crossAnim = new Animation();
            crossAnim.AddFrame(new AnimationFrame(@"plus", 100));
            crossAnim.Loopable = true;
            cross.AddState(@"crossAnim", crossAnim);

            cross.SetState(@"crossAnim");
            cross.Location = new Vector2(0, 0);
            
            target = new Sprite();

            Animation targetAnim = new Animation();
            targetAnim.AddFrame(new AnimationFrame(@"target", 100));
            targetAnim.Loopable = true;
            target.AddState(@"targetAnim", targetAnim);

            target.SetState(@"targetAnim");
            // Only the initial value; Draw recentres the target on the viewport each frame using
            // the same -20 and -35 offsets.
            target.Location = new Vector2(GraphicsEngine.Width * 0.5f - 20, GraphicsEngine.Height * 0.5f - 35);

            ballIndicator = new Sprite();

            Animation ball = new Animation();
            // The eight frames run forward through anim01–anim04 and back again, so looping plays
            // a pulse. The base icon holds for 80 and each step for 50.
            ball.AddFrame(new AnimationFrame(@"Dodgeball-icon", 80));
            ball.AddFrame(new AnimationFrame(@"Dodgeball icon-anim01", 50));
            ball.AddFrame(new AnimationFrame(@"Dodgeball icon-anim02", 50));
            ball.AddFrame(new AnimationFrame(@"Dodgeball icon-anim03", 50));
            ball.AddFrame(new AnimationFrame(@"Dodgeball icon-anim04", 50));
            ball.AddFrame(new AnimationFrame(@"Dodgeball icon-anim03", 50));
            ball.AddFrame(new AnimationFrame(@"Dodgeball icon-anim02", 50));
            ball.AddFrame(new AnimationFrame(@"Dodgeball icon-anim01", 50));
            ballIndicator.AddState("glowing", ball);

            // Draw moves the indicator to the viewport's top-left corner, so this location is used
            // only until the first Draw.
            ballIndicator.Location = new Vector2(0, GraphicsEngine.Height * .05f);
            ballIndicator.Scale = new Vector2(.2f, .2f);
            ballIndicator.SetState("glowing");

            catchBar = new Sprite();

            AnimationFrame cbspr = new AnimationFrame(@"ChargeBar", 100);
            Animation cbanim = new Animation();
            cbanim.AddFrame(cbspr);
            catchBar.AddState(@"idle", cbanim);
            // Only the Y scale of 0.2 lasts; Update replaces the X scale with the fraction of
            // catch time or cooldown.
            catchBar.Scale = new Vector2(1, .2f);
            catchBar.SetState(@"idle");
            catchBar.Tint = Color.Violet;

            // One icon per saved player count. Update pairs team[i] with playersOnTeam[i].
            playersOnTeam = new Sprite[options.NumberOfPlayers];

            for (int k = 0; k < options.NumberOfPlayers; k++)
            {
                playersOnTeam[k] = new Sprite();
            }

            // Each player gets two states, active and inactive.
            foreach (Sprite p in playersOnTeam)
            {
                AnimationFrame activePlayer = new AnimationFrame(@"player-active", 100);
                AnimationFrame inactivePlayer = new AnimationFrame(@"player-inactive", 100);
                Animation active = new Animation();
                Animation inactive = new Animation();
                active.AddFrame(activePlayer);
                inactive.AddFrame(inactivePlayer);
                p.Scale = new Vector2(1, 1);
                p.AddState(@"active", active);
                p.AddState(@"inactive", inactive);

                // Start them all active
                p.SetState(@"active");
            }

            // Loaded as a raw texture rather than a Sprite because Draw cuts source rectangles out
            // of it for the charge bar layers.
            mChargeBar = GraphicsEngine.ContentPipeline.Load<Texture2D>(@"Content\Sprites\ChargeBar");
        }

        /// <summary>
        /// Draws the AI mode, action, target, ball indicator, charge bar, catch bar and team status.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime, Viewport port, Player player)
        {
            AImode.Position = new Vector2(port.Width * 0.875f, 0);
            AImode.Render2D("AI Mode:", gameTime);

            action.Position = new Vector2(port.Width * 0.875f, port.Height / 15f);
            // The mode field is an int, so it is compared against casts of the Mode values. Any
            // other value shows the label with no action line.
            if (mode == (int)Mode.Attack)
            {
                action.Render2D("Attack!", gameTime);
            }
            else if (mode == (int)Mode.Balanced)
            {
                action.Render2D("Balanced!", gameTime);
            }
            else if (mode == (int)Mode.Defend)
            {
                action.Render2D("Defend!", gameTime);
            }

            // Centres the target with fixed offsets; on an 800x600 viewport it lands at (380,
            // 265).
            target.Location = new Vector2(port.Width * 0.5f - 20, port.Height * 0.5f - 35);
            target.Render2D(gameTime);

            if (hasBall)
            {
                ballIndicator.Location = new Vector2(0, 0);
                ballIndicator.Render2D(gameTime);
            }

            // charge for the next throw
            if (player.Charge > 0)
            {
                // Three draws of the same texture make the bar. First the strip at rows 45–88 is
                // drawn full width in dark gray as the track. Then the same strip is drawn in red
                // into a destination only Charge/100 as wide. Finally rows 0–43 are drawn in white
                // on top. The red pass keeps the full source width, so the strip is squeezed
                // horizontally, not cropped. For a 200-px texture and Charge 50, the red area is
                // 100 px wide.
                GraphicsEngine.Screen.Draw(mChargeBar, new Rectangle(port.Width / 2 - mChargeBar.Width / 2, 30, mChargeBar.Width, 44), new Rectangle(0, 45, mChargeBar.Width, 44), Color.DarkGray);
                GraphicsEngine.Screen.Draw(mChargeBar, new Rectangle(port.Width / 2 - mChargeBar.Width / 2, 30, (int)(mChargeBar.Width * (player.Charge / 100.0)), 44), new Rectangle(0, 45, mChargeBar.Width, 44), Color.Red);
                GraphicsEngine.Screen.Draw(mChargeBar, new Rectangle(port.Width / 2 - mChargeBar.Width / 2, 30, mChargeBar.Width, 44), new Rectangle(0, 0, mChargeBar.Width, 44), Color.White);
            }

            // catch time or catch cooldown
            if (player.IsCatching || player.TimeSinceLastCatch < Player.TimeBetweenCatches)
            {
                // Centred horizontally at y = 10. Its width comes from the scale that Update last
                // set.
                catchBar.CenterPoint = new Vector2(port.Width / 2, 10);
                catchBar.Render2D(gameTime);
            }

            // player status icons
            Vector2 loc = new Vector2(port.Width * 0.95f, port.Height * 0.2f);
            // Icons stack downward from 95% of the width and 20% of the height, 30 px apart. On
            // 800x600, four players sit at y = 120, 150, 180 and 210.
            foreach (Sprite p in playersOnTeam)
            {
                p.Location = loc;
                p.Render2D(gameTime);
                loc.Y += 30;
            }
        }

        /// <summary>
        /// Updates the sprites, the catch bar and the team status from the
        /// current player and the team.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime, Player currentPlayer, List<Player> team)
        {
            cross.Update(gameTime);
            target.Update(gameTime);

            // Catching takes precedence over cooldown. While catching, the bar shrinks with
            // CatchTimeRemaining/MaxCatchTime in violet; for example, 0.5 s left of 1 s gives a
            // scale of 0.5. During cooldown, the bar grows with
            // TimeSinceLastCatch/TimeBetweenCatches in dark magenta. In neither state the scale is
            // left as it was, but Draw hides the bar then.
            if (currentPlayer.IsCatching)
            {
                catchBar.Update(gameTime);
                catchBar.Scale = new Vector2((float)currentPlayer.CatchTimeRemaining.TotalSeconds / (float)Player.MaxCatchTime.TotalSeconds, .2f);
                catchBar.Tint = Color.Violet;
            }
            else if (currentPlayer.TimeSinceLastCatch < Player.TimeBetweenCatches)
            {
                catchBar.Update(gameTime);
                catchBar.Scale = new Vector2((float)currentPlayer.TimeSinceLastCatch.TotalSeconds / (float)Player.TimeBetweenCatches.TotalSeconds, .2f);
                catchBar.Tint = Color.DarkMagenta;
            }

            // hasBall is recomputed every frame from CarriedBall and is the only thing that
            // decides whether Draw shows the ball icon.
            if (currentPlayer.CarriedBall != null)
            {
                hasBall = true;
            }
            else
            {
                hasBall = false;
            }
            ballIndicator.Update(gameTime);

            // Each status icon follows the player at the same index in the team list, switching
            // between the two states set up in the constructor.
            for (int i = 0; i < team.Count; i++)
            {
                if (team[i].IsPlaying)
                {
                    playersOnTeam[i].SetState(@"active");
                }
                else
                {
                    playersOnTeam[i].SetState(@"inactive");
                }

                playersOnTeam[i].Update(gameTime);
            }
        }
    }

}
