namespace GameStateManagement
{
    /// <summary>
    /// The picture of the controls, with one Back entry.
    /// </summary>
    class ControlsMenuScreen : HowMenuScreen
    {
        public ControlsMenuScreen() : base("Controls")
        {
        }
    }
}
