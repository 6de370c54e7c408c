// Stand-in for the missing animation library's bone (Xclna.Xna.Animation.BonePose): a named bone and
// the clips that drive it.
namespace Xclna.Xna.Animation
{
    public class BonePose
    {
        public string Name;
        public int Index;
        public AnimationController CurrentController;
        public AnimationController CurrentBlendController;
    }
}
