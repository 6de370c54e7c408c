/*
 * Runs the transition between screens. Load tells every current screen to exit, then adds a
 * LoadingScreen that carries the callback to build the next screen. Draw marks when this screen is
 * active and alone. From then on, Update either removes itself and invokes the callback, or, while
 * pressContinue is false, shows the press-continue image. pressContinue is preset when the
 * callback belongs to a pause menu or win screen; otherwise it is set by pressing A on gamepad one
 * after a short delay. The background and sprite are rendered only when loadingIsSlow is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BallsEngine.Graphics;
using BallsEngine.GameObjects2D;

namespace GameStateManagement
{
    internal class LoadingScreen : GameScreen
    {
        #region Private Members

        private bool loadingIsSlow;
        /// <summary>
        /// Set in Draw, not Update, so the callback fires on an Update after a Draw has seen this
        /// as the sole active screen.
        /// </summary>
        private bool otherScreensAreGone;

        private EventHandler<EventArgs> loadNextScreen;       
        private Sprite loadBG;
        private bool pressContinue;

        DateTime startLoad;
        TimeSpan continueDelay;

        private Sprite LoadingSpr;
        private Sprite PressASpr;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor, private so nobody else can make it.
        /// </summary>
        private LoadingScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            continueDelay = TimeSpan.FromSeconds(0.25);
            startLoad = DateTime.Now;

            loadBG = new Sprite();

            Animation bg = new Animation();
            bg.AddFrame(new AnimationFrame(@"LoadingScreen", 100));
            bg.Loopable = true;
            loadBG.AddState(@"Main", bg);
            loadBG.SetState(@"Main");
            // Centres an 800x600 background using integer division. On a 1280x720 screen it sits
            // at (240, 60).
            loadBG.Location = new Vector2((GraphicsEngine.Width - 800) / 2, (GraphicsEngine.Height - 600) / 2);

            LoadingSpr = new Sprite();

            Animation loadingAnim = new Animation();
            loadingAnim.AddFrame(new AnimationFrame(@"loading", 100));
            loadingAnim.Loopable = false;
            LoadingSpr.AddState(@"Load", loadingAnim);

            Animation press = new Animation();
            press.AddFrame(new AnimationFrame(@"presscontinue", 100));
            press.Loopable = false;
            LoadingSpr.AddState(@"Press", press);
            LoadingSpr.SetState(@"Load");
            // Puts the sprite 500 px right of and 230 px below the background's top-left corner.
            LoadingSpr.Location = new Vector2(loadBG.Location.X + 800 - 300, loadBG.Location.Y + 600 - 370);


        }


        /// <summary>
        /// When you use this loading screen, call Load and enter some parameters.
        /// </summary>
        /// <param name="screenManager"></param>
        /// <param name="loadNextScreen"></param>
        public static void Load(ScreenManager screenManager, EventHandler<EventArgs> loadNextScreen, bool loadingIsSlow)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen();

            loadingScreen.loadingIsSlow = loadingIsSlow;
            loadingScreen.loadNextScreen = loadNextScreen;

            // Target is the instance whose method the delegate wraps. Callbacks from a
            // PauseMenuScreen or WinScreen skip the wait for A. A static method has a null Target
            // and fails both tests.
            if (loadNextScreen.Target is PauseMenuScreen || loadNextScreen.Target is DodgeThis.WinScreen)
            {
                loadingScreen.pressContinue = true;
            }

            screenManager.AddScreen(loadingScreen);
        }


        /// <summary>
        /// Updates the screen with timer
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            loadBG.Update(gameTime);
            LoadingSpr.Update(gameTime);

            if (otherScreensAreGone)
            {
                if (pressContinue)
                {
                    // The screen removes itself before the callback adds the next screens.
                    ScreenManager.RemoveScreen(this);
                    loadNextScreen(this, EventArgs.Empty);
                }
                else
                {
                    LoadingSpr.SetState(@"Press");
                }
            }
            else
            {
                LoadingSpr.SetState(@"Load");
            }
        }


        /// <summary>
        /// Handles input for the loading screen.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="input"></param>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Only gamepad one's A button is read, as held state rather than a new press. It is
            // accepted only after 0.25 s of wall-clock time since construction.
            if (input.CurrentGamePadState[PlayerIndex.One].Buttons.A == ButtonState.Pressed)
            {
                if (DateTime.Now - startLoad > continueDelay)
                {
                    pressContinue = true;
                }
            }
        }

        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            GraphicsEngine.Device.Clear(Color.Black);

            // Requires this screen to have finished transitioning on and every other screen to
            // have left the list.
            if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }
            
            // draws a different screen if we are loading in order to transition
            // to another screen.
            if (loadingIsSlow)
            {
                GraphicsEngine.Screen.Begin();
                loadBG.Render2D(gameTime);
                LoadingSpr.Render2D(gameTime);
                GraphicsEngine.Screen.End();
            }
        }
        #endregion
    }
}
