/*
 * Draws one texture over the whole viewport, faded by its transition. Its Update always tells the
 * base class that it is uncovered, so it never reaches Hidden and the ScreenManager keeps drawing
 * it under the menus.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// A full-screen picture behind the menus. It stays drawn while they cover it.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        Texture2D backgroundTexture;

        public BackgroundScreen()
        {
            TransitionOnTime = System.TimeSpan.FromSeconds(0.5);
            TransitionOffTime = System.TimeSpan.FromSeconds(0.5);
        }

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // When loadAllContent is false, the texture loaded before is kept.
            if (loadAllContent)
                backgroundTexture = ScreenManager.Content.Load<Texture2D>("Content/background");
        }

        /// <summary>
        /// Covered or not, it keeps itself shown.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false instead of coveredByOtherScreen keeps the screen out of Hidden.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            ScreenManager.SpriteBatch.Begin();
            // TransitionAlpha goes into all three colour channels, so the picture fades in from
            // black: at TransitionPosition 0.5 each channel is 127.
            ScreenManager.SpriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height),
                new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            ScreenManager.SpriteBatch.End();
        }
    }
}
