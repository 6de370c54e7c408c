using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using BallsEngine.Graphics;
using BallsEngine.Audio;
using Microsoft.Xna.Framework.Audio;

namespace DodgeThis
{
    /// <summary>
    /// The screen shown when someone won a match
    /// </summary>
    class WinScreen : MenuScreen
    {
        #region Private Members

        /// <summary>
        /// The game state, used if the player advances to another level
        /// </summary>
        private GameplayState gamestate;

        /// <summary>
        /// The options from the record
        /// </summary>
        private Options options;

        /// <summary>
        /// The background of the screen, a win, loss, or tie screen.
        /// </summary>
        private Texture2D background;

        /// <summary>
        /// The time at which the screen was popped.  If the user pressed A before the
        /// specified amount of time, ignore him.
        /// </summary>
        DateTime startTime;

        /// <summary>
        /// How long after startTime menu selections are ignored. It is set to two seconds in the
        /// constructor.
        /// </summary>
        TimeSpan inputDelay;

        /// <summary>
        /// The cue with which to play the win sounds.  
        /// </summary>
        private Cue victorySound;
        #endregion

        #region "Methods"
        /// <summary>
        /// Constructor, takes a game state to manipulate to create a new content, as well as a team
        /// enumrated which says who won the game.  The win screen uses it to decide which background to
        /// show.
        /// </summary>
        /// <param name="winner"></param>
        /// <param name="gamestate"></param>
        public WinScreen(Team winner, GameplayState gamestate)
        {
            // The input delay counts from construction, not from the end of the one-second
            // fade-in. So only about one second of input is ignored after the screen is fully
            // shown.
            startTime = DateTime.Now;
            inputDelay = TimeSpan.FromSeconds(2.0);
            TransitionOnTime = new TimeSpan(0, 0, 1);
         
            this.gamestate = gamestate;
            options = new Options();
            options.Load();

            if (winner == Team.blue)
            {
                background = GraphicsEngine.ContentPipeline.Load<Texture2D>(@"Content\Sprites\blueWinScreen");
            }
            else if (winner == Team.red)
            {
                background = GraphicsEngine.ContentPipeline.Load<Texture2D>(@"Content\Sprites\redWinScreen");
            }
            else if (winner == Team.both)
            {
                background = GraphicsEngine.ContentPipeline.Load<Texture2D>(@"Content\Sprites\tieWinScreen");
            }

            MenuEntries.Add("Play Again");
            MenuEntries.Add("Return to Title Screen");
            MenuEntries.Add("Quit to Windows");

            // Venue is matched by exact string. Any other value plays no sound and leaves
            // victorySound null.
            if (options.SoundEnabled)
            {
                if (options.Venue == "arena")
                {
                    victorySound = SoundEngine.PlayCue("airhorn");
                }
                else if (options.Venue == "school")
                {
                    victorySound = SoundEngine.PlayCue("schoolbell");
                }
                else if (options.Venue == "space")
                {
                    victorySound = SoundEngine.PlayCue("victory");
                }
            }
            
            //this is a popup and should block input above it
            IsPopup = true;
        }


        /// <summary>
        /// Depending on which of the three options is chosen, does what the user says.
        /// </summary>
        /// <param name="entryIndex"></param>
        protected override void OnSelectEntry(int entryIndex)
        {
            // A selection made inside the delay is dropped, not queued. The player has to select
            // again once the delay has passed.
            if (DateTime.Now - startTime > inputDelay)
            {
                switch (entryIndex)
                {
                    case 0:
                        // Load also exits every current screen, so this screen exits along with
                        // the gameplay screen.
                        gamestate.ExitScreen();
                        // Because the handler's Target is this WinScreen, LoadingScreen.Load sets
                        // pressContinue. The rematch therefore starts as soon as the old screens
                        // are gone, with no "press" prompt.
                        LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadGameplayScreen), true);
                        break;
                    case 1:
                        gamestate.ExitScreen();
                        LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadMainMenuScreen), true);
                        break;
                    case 2:
                        gamestate.ExitScreen();
                        ScreenManager.Game.Exit();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the background
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            //fade the background
            int color = TransitionAlpha * 4 / 5;
            
            // Opacity is capped at four fifths of the transition alpha. For example, a fully shown
            // screen with alpha 255 draws at 204, so the game behind stays faintly visible.
            ScreenManager.SpriteBatch.Draw(background, 
                new Rectangle(0, 0, GraphicsEngine.Width, GraphicsEngine.Height), 
                new Color(255, 255, 255, color));

            ScreenManager.SpriteBatch.End();

            // Draws the menu entries after the background so they appear on top.
            base.Draw(gameTime);
        }


        /// <summary>
        /// Back out into the main menu.
        /// </summary>
        protected override void OnCancel()
        {
            // Unlike OnSelectEntry, backing out is not held back by inputDelay.
            gamestate.ExitScreen();
            LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadMainMenuScreen), true);
            ExitScreen();
        }



        /// <summary>
        /// Goes into the main menus.
        /// </summary>
        private void LoadMainMenuScreen(object sender, EventArgs e)
        {
            // The background is added before the menu so the menu draws over it.
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen());
            this.ExitScreen();
        }

        /// <summary>
        /// Loads the next game for a rematch
        /// </summary>
        private void LoadGameplayScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new GameplayState());
            this.ExitScreen();
        }

        /// <summary>
        /// Clean up when we're done.  Clear the screen.
        /// </summary>
        public override void ExitScreen()
        {
            // Runs on every exit path, including the ExitScreen calls LoadingScreen.Load makes on
            // every open screen.
            GraphicsEngine.Device.Clear(Color.Black);
            base.ExitScreen();
        }

        #endregion
    }
}
