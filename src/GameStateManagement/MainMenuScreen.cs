using System;

using BallsEngine.Audio;
using BallsEngine.GameObjects2D;
using BallsEngine.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {
        #region Details

        /// <summary>
        /// Settings are read once when the menu is built, so a music change made later does not
        /// start or stop this cue.
        /// </summary>
        private DodgeThis.Options options;
        /// <summary>
        /// Stays null when music is disabled, because the cue is only started when music is
        /// enabled.
        /// </summary>
        private Cue backgroundMusic;
        #endregion Details

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
        {
            options = new DodgeThis.Options();
            options.Load();
            // The order of these entries must match the case numbers in OnSelectEntry.
            MenuEntries.Add("Play Game");
            MenuEntries.Add("Options");
            MenuEntries.Add("Instructions");
            MenuEntries.Add("Exit");
            
            if (options.MusicEnabled)
            backgroundMusic = SoundEngine.PlayCue("endgame");
        }
       
        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user menu selection choices.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0:
                    // Gameplay is not created here; LoadGameplayScreen builds it once the loading
                    // screen calls back.
                    LoadingScreen.Load(ScreenManager, LoadGameplayScreen, true);
                    break;
                case 1:
                    ScreenManager.AddScreen(new OptionsMenuScreen());
                    break;
                case 2:
                    ScreenManager.AddScreen(new InstructionsMenuScreen());
                    break;
                case 3:
                    // Choosing Exit goes through OnCancel, so it and backing out of the menu both
                    // quit the game.
                    OnCancel();
                    break;
            }
        }


        /// <summary>
        /// When the user cancels the main menu, exit the game.
        /// </summary>
        protected override void OnCancel()
        {
            ScreenManager.Game.Exit();            
        }


        /// <summary>
        /// Event handler for when the Ok button is selected.
        /// </summary>
        void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        void LoadGameplayScreen(object sender, EventArgs e)
        {
            // Music is stopped before gameplay starts so the menu track does not play during the
            // match.
            SoundEngine.StopCue(backgroundMusic);
            ScreenManager.AddScreen(new DodgeThis.GameplayState());
        }
       #endregion
    }
}
