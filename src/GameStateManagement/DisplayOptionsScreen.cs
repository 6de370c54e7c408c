using BallsEngine.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    internal class DisplayOptionsScreen : MenuScreen
    {
        /// <summary>
        /// Indexed by (int)resolution, so the order must match the DodgeThis.Resolution values. Its
        /// Length also sets where cycling wraps.
        /// </summary>
        static string[] possibleResolutions =
        {
            "640 x 480",
            "800 x 600",
            "1024 x 768",
            "1280 x 1024"
        };

        DodgeThis.Options options;

        /// <summary>
        /// Static, but every constructor overwrites it from the loaded options.
        /// </summary>
        static bool fullScreen;

        DodgeThis.Resolution resolution;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DisplayOptionsScreen()
        {
            // Load before copying so the screen starts from the saved settings.
            options = new DodgeThis.Options();
            options.Load();
            resolution = options.Resolution;
            fullScreen = options.FullScreen;

            // Create our menu entries.
            MenuEntries.Add(string.Empty); // resolution
            // The two empty entries are placeholders that Update fills each frame. Their positions
            // must match MenuOptions.
            MenuEntries.Add(string.Empty); // full screen
            MenuEntries.Add("Back to Options Menu");
        }

        /// <summary>
        /// Fills in the latest values for the options screen menu text
        /// and graphics strings.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The ingame menu entries track our settings variables.
            MenuEntries[(int)MenuOptions.Resolution] = "Resolution: " + possibleResolutions[(int)resolution];
            MenuEntries[(int)MenuOptions.FullScreen] = "Full Screen: " + (DisplayOptionsScreen.fullScreen ? "on" : "off");
        }


        /// <summary>
        /// Event handler for when a menu entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            switch ((MenuOptions)entryIndex)
            {
                case MenuOptions.Resolution:
                    // Cycles forward. Going past the last listed resolution, for example from
                    // index 3 to 4, wraps back to res640x480.
                    resolution = resolution + 1;
                    if ((int)resolution > possibleResolutions.Length - 1)
                        resolution = DodgeThis.Resolution.res640x480;
                    break;
                case MenuOptions.FullScreen:
                    fullScreen = !fullScreen;
                    break;
                case MenuOptions.Back:
                    // Back and cancel both save, so changes are written whichever way the screen
                    // is left.
                    SaveOptions();
                    ExitScreen();
                    break;
            }
        }


        /// <summary>
        /// When the user cancels the menu, save the changes and exit the screen.
        /// </summary>
        protected override void OnCancel()
        {
            SaveOptions();
            ExitScreen();
        }

        /// <summary>
        /// Save the options.
        /// </summary>
        public void SaveOptions()
        {
            // Edits live in these fields until here. Only Save writes them out.
            options.Resolution = resolution;
            options.FullScreen = fullScreen;
            options.Save();
            options.ApplyDisplay(GraphicsEngine.DeviceManager);
        }

        /// <summary>
        /// Indices of the menu entries, so code does not depend on the displayed text.
        /// </summary>
        enum MenuOptions
        {
            /// <summary>
            /// Values are menu entry indices and must follow the order of the MenuEntries.Add
            /// calls.
            /// </summary>
            Resolution,
            FullScreen,
            Back
        }
    }
}
