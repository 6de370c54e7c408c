// Stand-in for the missing engine's renderer (BallsEngine.Graphics.GraphicsEngine): it holds the game's
// device, a SpriteBatch and a ContentManager for the game's code to use. It renders nothing of its own.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BallsEngine.Graphics
{
    public static class GraphicsEngine
    {
        static SpriteBatch screen;

        public static Game Game { get; private set; }
        public static GraphicsDeviceManager DeviceManager { get; private set; }
        public static GraphicsDevice Device { get { return DeviceManager.GraphicsDevice; } }

        /// <summary>
        /// Rooted at the program's folder, since the game loads "Content\Sprites\...".
        /// </summary>
        public static ContentManager ContentPipeline { get; private set; }

        public static SpriteBatch Screen
        {
            get
            {
                if (screen == null || screen.GraphicsDevice != Device)
                    screen = new SpriteBatch(Device);
                return screen;
            }
        }

        public static int Width { get { return Device.PresentationParameters.BackBufferWidth; } }
        public static int Height { get { return Device.PresentationParameters.BackBufferHeight; } }

        public static void Initialize(Game game, GraphicsDeviceManager deviceManager)
        {
            Game = game;
            DeviceManager = deviceManager;
            ContentPipeline = new WindowsPathContentManager(game.Services, AppContext.BaseDirectory);
        }

        /// <summary>
        /// Takes the game's Windows asset names ("Content\Sprites\ChargeBar") on any system.
        /// </summary>
        class WindowsPathContentManager : ContentManager
        {
            public WindowsPathContentManager(IServiceProvider services, string root) : base(services, root)
            {
            }

            public override T Load<T>(string assetName)
            {
                return base.Load<T>(assetName.Replace('\\', '/'));
            }
        }

        /// <summary>
        /// Puts back the 3D defaults that a SpriteBatch changes.
        /// </summary>
        public static void RestoreRenderState()
        {
            Device.BlendState = BlendState.Opaque;
            Device.DepthStencilState = DepthStencilState.Default;
            Device.RasterizerState = RasterizerState.CullCounterClockwise;
            Device.SamplerStates[0] = SamplerState.LinearWrap;
        }
    }
}
