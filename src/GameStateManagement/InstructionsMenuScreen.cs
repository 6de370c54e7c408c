/*
 * Offers a three-entry submenu. Controls and Gameplay Paradigm each push a new screen on top of
 * this one through the ScreenManager. Back runs the same OnCancel path as the cancel input, which
 * exits this screen.
 */
namespace GameStateManagement
{
    /// <summary>
    /// Some options say how to play.
    /// </summary>
    class InstructionsMenuScreen : MenuScreen
    {
        public InstructionsMenuScreen()
        {
            MenuEntries.Add("Controls");
            MenuEntries.Add("Gameplay Paradigm");
            MenuEntries.Add("Back");
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0:
                    ScreenManager.AddScreen(new ControlsMenuScreen());
                    break;
                case 1:
                    ScreenManager.AddScreen(new HowMenuScreen());
                    break;
                case 2:
                    OnCancel();
                    break;
                default:
                    break;
            }
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }
    }
}
