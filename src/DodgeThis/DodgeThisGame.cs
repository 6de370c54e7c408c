/*
 * Builds the game window and engines, then hands the frames to a stack of screens. The constructor
 * loads the saved options and sizes the back buffer before the graphics and sound engines start,
 * then adds the ScreenManager as a component. Initialize pushes the first two screens, and each
 * frame updates sound before the components and clears to black before drawing them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BallsEngine.Audio;
using BallsEngine.Graphics;
using GameStateManagement;

namespace DodgeThis
{
    /// <summary>
    /// The game: a window sized by the saved display options, the engine, and the screens.
    /// </summary>
    public class DodgeThisGame : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public DodgeThisGame()
        {
            graphics = new GraphicsDeviceManager(this);
            // A fresh Options holds the defaults, and Load overwrites them only if a saved file
            // exists.
            Options options = new Options();
            options.Load();
            options.ApplyDisplay(graphics);

            GraphicsEngine.Initialize(this, graphics);
            SoundEngine.Initialize("Content/Audio/DodgeThis.xgs", "Content/Audio/Wave Bank.xwb", "Content/Audio/Sound Bank.xsb");

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);
        }

        protected override void Initialize()
        {
            // The components, the ScreenManager among them, are set up here before the first
            // screens are added.
            base.Initialize();
            // Added first, so it sits at the bottom of the stack and is drawn before the menu.
            screenManager.AddScreen(new BackgroundScreen());
            screenManager.AddScreen(new MainMenuScreen());
        }

        protected override void Update(GameTime gameTime)
        {
            SoundEngine.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
