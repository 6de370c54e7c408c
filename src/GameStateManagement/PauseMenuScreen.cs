/*
 * Shows Resume and Quit over the match. Resume and cancel both exit the popup. Quit first pushes a
 * confirmation box, and only if it is accepted does it ask LoadingScreen to bring back the
 * background and main menu.
 */
using System;

namespace GameStateManagement
{
    /// <summary>
    /// A popup menu over the match, which holds while it is up.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen()
        {
            // As a popup it does not mark the screens under it as covered, so the match stays
            // drawn.
            IsPopup = true;
            MenuEntries.Add("Resume Game");
            MenuEntries.Add("Quit Game");
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0:
                    OnCancel();
                    break;
                case 1:
                    MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");
                    // Nothing happens on Quit until the message box raises Accepted.
                    confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
                    ScreenManager.AddScreen(confirmQuitMessageBox);
                    break;
            }
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }

        void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // LoadMainMenuScreen is passed as the callback that adds the new screens.
            LoadingScreen.Load(ScreenManager, LoadMainMenuScreen, false);
        }

        void LoadMainMenuScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen());
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Darkens the match to two thirds of this screen's alpha: fully shown, 255 * 2 / 3 =
            // 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }
    }
}
