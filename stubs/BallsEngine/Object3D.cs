// Stand-in for the missing engine's 3D object (BallsEngine.GameObjects3D.Object3D). The models are
// missing art: Content/Models/<name>.txt gives the bone count and names, the clips and the height
// that the game reads. The 3D renderer is not rebuilt, so Render3D draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using BallsEngine.Graphics;
using Xclna.Xna.Animation;

namespace BallsEngine.GameObjects3D
{
    public class Object3D
    {
        protected Vector3 position;
        protected float yaw;
        protected float pitch;
        protected float roll;
        protected Vector3 headOffset;
        protected Camera attachedCamera;
        protected Dictionary<string, AnimationController> animations = new Dictionary<string, AnimationController>();
        protected ModelAnimator animator = new ModelAnimator();

        AnimationController playing;
        float height;

        public Object3D(string modelName, Vector3 position)
        {
            this.position = position;
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Content", "Models", modelName + ".txt")))
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || words[0].StartsWith("#"))
                    continue;
                switch (words[0])
                {
                    case "height":
                        height = float.Parse(words[1]);
                        break;
                    case "bones":
                        for (int i = 0; i < int.Parse(words[1]); i++)
                            animator.BonePoses.Add(new BonePose { Name = "bone" + i, Index = i });
                        break;
                    case "bone":
                        animator.BonePoses[int.Parse(words[1])].Name = words[2];
                        break;
                    case "clip":
                        animations[words[1]] = new AnimationController(TimeSpan.FromSeconds(double.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)).Ticks);
                        break;
                }
            }
        }

        public Vector3 Position { get { return position; } set { position = value; } }
        public float Yaw { get { return yaw; } set { yaw = value; } }
        public Vector3 TopOfModelOffset { get { return new Vector3(0, height, 0); } }

        public void AttachCamera(Camera camera)
        {
            attachedCamera = camera;
        }

        public void DetachCamera()
        {
            attachedCamera = null;
        }

        /// <summary>
        /// Plays a clip on the whole model from its start.
        /// </summary>
        public void PlayAnimation(string name)
        {
            playing = animations[name];
            playing.ElapsedTime = 0;
            foreach (BonePose bone in animator.BonePoses)
            {
                bone.CurrentController = playing;
                bone.CurrentBlendController = null;
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (playing != null)
                playing.Update(gameTime);
            animator.Update(gameTime);
        }

        public void Render3D(Camera camera, GameTime gameTime)
        {
        }
    }
}
