/*
 * Shows a popup countdown that steps a sprite through three, two, one and go, one second each, and
 * plays the bing cue when it opens and at every change. The screen exits after go has shown for a
 * second. Each number shrinks from full size toward nothing over its second.
 */
#region Using Directives

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BallsEngine.Audio;
using BallsEngine.Graphics;
using BallsEngine.GameObjects2D;

#endregion


namespace GameStateManagement
{
    class GameStartScreen : GameScreen
    {
        #region Variables

        /// <summary>
        /// Time since the last number change; it is reset to zero at every change.
        /// </summary>
        TimeSpan sinceLastNumber;
        Sprite countdown;

        /// <summary>
        /// Holds only the most recent cue returned by SoundEngine.PlayCue.
        /// </summary>
        Microsoft.Xna.Framework.Audio.Cue ding;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameStartScreen()
        {
            IsPopup = true;
            sinceLastNumber = TimeSpan.Zero;

            countdown = new Sprite();
            Animation three = new Animation();
            Animation two = new Animation();
            Animation one = new Animation();
            Animation go = new Animation();

            three.AddFrame(new AnimationFrame("Three", 100));
            two.AddFrame(new AnimationFrame("Two", 100));
            one.AddFrame(new AnimationFrame("One", 100));
            go.AddFrame(new AnimationFrame("Go", 100));

            countdown.AddState("three", three);
            countdown.AddState("two", two);
            countdown.AddState("one", one);
            countdown.AddState("go", go);
            countdown.SetState("three");
            // Update recomputes this every frame as well, so the sprite stays at the back buffer's
            // centre.
            countdown.CenterPoint = new Vector2(GraphicsEngine.DeviceManager.PreferredBackBufferWidth / 2,GraphicsEngine.DeviceManager.PreferredBackBufferHeight / 2);

            ding = SoundEngine.PlayCue("bing");
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            sinceLastNumber += gameTime.ElapsedGameTime;
            countdown.Update(gameTime);

            // The scale is 1 minus the seconds since the last change. For example, at 0.25 s the
            // sprite is at 0.75 size, and at 1 s it reaches 0 just as the next number replaces it.
            countdown.Scale = new Vector2(1f - (float)sinceLastNumber.TotalSeconds, 1f - (float)sinceLastNumber.TotalSeconds);
            countdown.CenterPoint = new Vector2(GraphicsEngine.DeviceManager.PreferredBackBufferWidth / 2, GraphicsEngine.DeviceManager.PreferredBackBufferHeight / 2);

            if (sinceLastNumber.TotalSeconds >= 1)
            {
                if (countdown.CurrentState == "three")
                    countdown.SetState("two");
                else if (countdown.CurrentState == "two")
                    countdown.SetState("one");
                else if (countdown.CurrentState == "one")
                    countdown.SetState("go");
                else if (countdown.CurrentState == "go")
                    ExitScreen();

                // On the go step ExitScreen is requested, yet the cue still plays and the timer
                // still resets in the same update.
                ding = SoundEngine.PlayCue("bing");
                sinceLastNumber = TimeSpan.Zero;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the countdown.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // A fixed alpha of 85 is used instead of TransitionAlpha, so the dimming stays
            // constant for the life of the screen.
            ScreenManager.FadeBackBufferToBlack(85);

            GraphicsEngine.Screen.Begin();
            countdown.Render2D(gameTime);
            GraphicsEngine.Screen.End();
        }
        
        #endregion
    }
}
