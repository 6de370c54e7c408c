// Stand-in for the missing animation library's skinning animator (Xclna.Xna.Animation.ModelAnimator).
// The models are missing art with no skeleton geometry, so every bone rests at the model's origin.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Xclna.Xna.Animation
{
    public class ModelAnimator
    {
        public List<BonePose> BonePoses = new List<BonePose>();

        public Matrix GetAbsoluteTransform(int boneIndex)
        {
            return Matrix.Identity;
        }

        public void Update(GameTime gameTime)
        {
        }
    }
}
