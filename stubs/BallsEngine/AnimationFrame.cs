// Stand-in for the missing engine's 2D frame (BallsEngine.GameObjects2D.AnimationFrame): a picture
// from Content/Sprites shown for a time in milliseconds.
using System;
using Microsoft.Xna.Framework.Graphics;
using BallsEngine.Graphics;

namespace BallsEngine.GameObjects2D
{
    public class AnimationFrame
    {
        Texture2D texture;

        public string Name { get; private set; }
        public TimeSpan Time { get; private set; }

        public AnimationFrame(string name, int milliseconds)
        {
            Name = name;
            Time = TimeSpan.FromMilliseconds(milliseconds);
        }

        /// <summary>
        /// Loaded on first use, once the device exists.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                if (texture == null)
                    texture = GraphicsEngine.ContentPipeline.Load<Texture2D>("Content/Sprites/" + Name);
                return texture;
            }
        }
    }
}
