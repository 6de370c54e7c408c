// Stand-in for the missing engine's 2D sprite (BallsEngine.GameObjects2D.Sprite): named animation
// states drawn at Location with Scale and Tint through the engine's SpriteBatch.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BallsEngine.Graphics;

namespace BallsEngine.GameObjects2D
{
    public class Sprite
    {
        Dictionary<string, Animation> states = new Dictionary<string, Animation>();

        public string CurrentState { get; private set; }
        public Vector2 Location;
        public Vector2 Scale = Vector2.One;
        public Color Tint = Color.White;

        Animation Current { get { return states[CurrentState]; } }

        Vector2 Size
        {
            get
            {
                var texture = Current.CurrentFrame.Texture;
                return new Vector2(texture.Width, texture.Height) * Scale;
            }
        }

        /// <summary>
        /// The centre of the current frame as drawn.
        /// </summary>
        public Vector2 CenterPoint
        {
            get { return Location + Size / 2; }
            set { Location = value - Size / 2; }
        }

        public void AddState(string name, Animation animation)
        {
            states[name] = animation;
        }

        /// <summary>
        /// A new state starts from its first frame; setting the current state again changes nothing.
        /// </summary>
        public void SetState(string name)
        {
            if (CurrentState == name)
                return;
            CurrentState = name;
            Current.Reset();
        }

        public void Update(GameTime gameTime)
        {
            Current.Update(gameTime);
        }

        /// <summary>
        /// Draws between the caller's Screen.Begin and End.
        /// </summary>
        public void Render2D(GameTime gameTime)
        {
            GraphicsEngine.Screen.Draw(Current.CurrentFrame.Texture, Location, null, Tint, 0f,
                Vector2.Zero, Scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
        }
    }
}
