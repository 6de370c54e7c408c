// Stand-in for the missing engine's camera (BallsEngine.Graphics.Camera). The renderer is not
// rebuilt, so it keeps only where it is and where it looks.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BallsEngine.Graphics
{
    public enum CameraState
    {
        FirstPerson, ThirdPerson
    }

    public class Camera
    {
        public Vector3 Position;
        public float Yaw;
        public float Pitch;
        public Viewport Viewport;
        public CameraState Perspective;

        /// <summary>
        /// The unit vector it looks along: Vector3.Forward pitched by Pitch, then turned by Yaw.
        /// </summary>
        public Vector3 Forward
        {
            get { return Vector3.Transform(Vector3.Forward, Matrix.CreateRotationX(Pitch) * Matrix.CreateRotationY(Yaw)); }
        }

        public void Update(GameTime gameTime)
        {
        }
    }
}
