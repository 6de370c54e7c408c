/*
 * Holds the screens as a list, with the last one on top. Each Update reads input once, then walks
 * from the top down. The first screen that is coming on or active gets the input, and every screen
 * below it is told another has focus. Once a screen that is not a popup is coming on or active,
 * every screen below it is told it is covered. Draw goes from the bottom up, skipping hidden
 * screens, so upper layers paint over lower ones.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BallsEngine.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// Keeps the stack of screens: updates them from the top, gives the input to the topmost active
    /// one, and draws those that are not hidden.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Index 0 is the bottom of the stack, and the last item is the top.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        InputState input = new InputState();
        Texture2D blank;
        /// <summary>
        /// Decides whether AddScreen loads a screen's content at once or leaves it to LoadContent.
        /// </summary>
        bool contentLoaded;

        public ScreenManager(Game game) : base(game)
        {
        }

        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// The menu font.
        /// </summary>
        public SpriteFont Font { get; private set; }

        /// <summary>
        /// Shared content, rooted at the program's folder.
        /// </summary>
        public ContentManager Content { get { return GraphicsEngine.ContentPipeline; } }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Content.Load<SpriteFont>("Content/Fonts/menufont");
            blank = new Texture2D(GraphicsDevice, 1, 1);
            // A white pixel that FadeBackBufferToBlack stretches over the viewport and tints.
            blank.SetData(new[] { Color.White });
            contentLoaded = true;
            // Screens added before the device content was loaded get theirs now.
            foreach (GameScreen screen in screens)
                screen.LoadGraphicsContent(true);
        }

        public override void Update(GameTime gameTime)
        {
            input.Update();

            // Works on a copy, so screens can add or remove screens while they update.
            List<GameScreen> screensToUpdate = new List<GameScreen>(screens);
            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                // Takes the topmost screen not yet updated.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // Only the highest screen that is coming on or active gets the input for this
                    // frame.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(gameTime, input);
                        otherScreenHasFocus = true;
                    }
                    // A popup leaves the screens under it uncovered; any other screen sends them
                    // towards Hidden.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // A copy is taken, so the list can change during a screen's Draw.
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.Draw(gameTime);
            }
        }

        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            screens.Add(screen);
            // Content is loaded at once only after LoadContent has run.
            if (contentLoaded)
                screen.LoadGraphicsContent(true);
        }

        public void RemoveScreen(GameScreen screen)
        {
            screens.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Darkens the whole screen by alpha out of 255.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            SpriteBatch.Begin();
            // Black with the given alpha: 170 covers the screen at about two thirds.
            SpriteBatch.Draw(blank, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color((byte)0, (byte)0, (byte)0, (byte)alpha));
            SpriteBatch.End();
        }
    }
}
