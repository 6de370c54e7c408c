// Stand-in for the missing engine's 2D animation (BallsEngine.GameObjects2D.Animation): frames shown
// in turn, looping when Loopable, else holding the last frame.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BallsEngine.GameObjects2D
{
    public class Animation
    {
        List<AnimationFrame> frames = new List<AnimationFrame>();
        int current;
        TimeSpan shown;

        public bool Loopable = true;

        public AnimationFrame CurrentFrame { get { return frames[current]; } }

        public void AddFrame(AnimationFrame frame)
        {
            frames.Add(frame);
        }

        public void Reset()
        {
            current = 0;
            shown = TimeSpan.Zero;
        }

        public void Update(GameTime gameTime)
        {
            shown += gameTime.ElapsedGameTime;
            while (shown >= frames[current].Time && frames[current].Time > TimeSpan.Zero)
            {
                if (current == frames.Count - 1 && !Loopable)
                    return;
                shown -= frames[current].Time;
                current = (current + 1) % frames.Count;
            }
        }
    }
}
