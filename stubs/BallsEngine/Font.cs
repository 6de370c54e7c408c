// Stand-in for the missing engine's text drawing (BallsEngine.Graphics.Font): a sprite font from
// Content/Fonts drawn with the engine's SpriteBatch.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BallsEngine.Graphics
{
    public class Font
    {
        SpriteFont spriteFont;

        public Vector2 Position;
        public Color Tint = Color.White;

        public Font(string name)
        {
            spriteFont = GraphicsEngine.ContentPipeline.Load<SpriteFont>("Content/Fonts/" + name);
        }

        /// <summary>
        /// Draws between the caller's Screen.Begin and End.
        /// </summary>
        public void Render2D(string text, GameTime gameTime)
        {
            GraphicsEngine.Screen.DrawString(spriteFont, text, Position, Tint);
        }
    }
}
