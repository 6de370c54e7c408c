// Stand-in for the missing animation library's clip player (Xclna.Xna.Animation.AnimationController):
// the clip's time in ticks, advanced by the elapsed time times SpeedFactor.
using Microsoft.Xna.Framework;

namespace Xclna.Xna.Animation
{
    public class AnimationController
    {
        public long ElapsedTime;
        public long Duration;
        public float SpeedFactor = 1f;
        public bool IsLooping = true;

        public AnimationController(long duration)
        {
            Duration = duration;
        }

        /// <summary>
        /// Wraps when looping; otherwise stops at Duration.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            ElapsedTime += (long)(gameTime.ElapsedGameTime.Ticks * SpeedFactor);
            if (ElapsedTime < Duration)
                return;
            if (IsLooping && Duration > 0)
                ElapsedTime %= Duration;
            else
                ElapsedTime = Duration;
        }
    }
}
