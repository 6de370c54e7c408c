/*
 * Edits a copy of the saved options through menu entries. The constructor loads the file and adds
 * one empty entry for each option before the Display Options and Back entries, so each entry's
 * index matches its MenuOptions value. Update rewrites each label from the copy every frame.
 * Selecting an entry cycles its value, or opens the display screen, or leaves. Leaving reloads the
 * file to pick up the display settings before it saves, so the values set on the display screen
 * are kept.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// The settings the game reads. Each entry shows its value and cycles on select; leaving by Back or
    /// cancel saves.
    /// </summary>
    internal class OptionsMenuScreen : MenuScreen
    {
        /// <summary>
        /// The order of each array is the order the values cycle in.
        /// </summary>
        static string[] venues = { "arena", "school", "space" };
        static string[] sensitivities = { "low", "medium", "high" };

        DodgeThis.Options options;

        public OptionsMenuScreen()
        {
            options = new DodgeThis.Options();
            options.Load();

            // Placeholders that Update fills each frame, in the order of MenuOptions.
            for (int i = 0; i < (int)MenuOptions.DisplayOptions; i++)
                MenuEntries.Add(string.Empty);
            // Ten placeholders come before it, so this entry lands at index 10, which is
            // MenuOptions.DisplayOptions.
            MenuEntries.Add("Display Options");
            MenuEntries.Add("Back");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Labels are rebuilt after the base update, so a value changed by a select shows on
            // the next frame.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            MenuEntries[(int)MenuOptions.Players] = "Players a Team: " + options.NumberOfPlayers;
            MenuEntries[(int)MenuOptions.Balls] = "Balls: " + options.NumberOfBalls;
            MenuEntries[(int)MenuOptions.MatchLength] = "Match Length: " + options.MatchLength + " min";
            MenuEntries[(int)MenuOptions.Venue] = "Venue: " + options.Venue;
            MenuEntries[(int)MenuOptions.Music] = "Music: " + (options.MusicEnabled ? "on" : "off");
            MenuEntries[(int)MenuOptions.Sound] = "Sound: " + (options.SoundEnabled ? "on" : "off");
            MenuEntries[(int)MenuOptions.Sensitivity1] = "Player 1 Sensitivity: " + options.Sensitivity1;
            MenuEntries[(int)MenuOptions.InvertYAxis1] = "Player 1 Invert Y Axis: " + (options.InvertYAxis1 ? "on" : "off");
            MenuEntries[(int)MenuOptions.Sensitivity2] = "Player 2 Sensitivity: " + options.Sensitivity2;
            MenuEntries[(int)MenuOptions.InvertYAxis2] = "Player 2 Invert Y Axis: " + (options.InvertYAxis2 ? "on" : "off");
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            switch ((MenuOptions)entryIndex)
            {
                case MenuOptions.Players:
                    // Cycles 1 to 5: 3 becomes 4, and 5 becomes 5 % 5 + 1 = 1.
                    options.NumberOfPlayers = options.NumberOfPlayers % 5 + 1;
                    break;
                case MenuOptions.Balls:
                    // Cycles 1 to 6, with 6 wrapping to 1.
                    options.NumberOfBalls = options.NumberOfBalls % 6 + 1;
                    break;
                case MenuOptions.MatchLength:
                    // Cycles 1 to 5 minutes in the same way.
                    options.MatchLength = options.MatchLength % 5 + 1;
                    break;
                case MenuOptions.Venue:
                    options.Venue = Next(venues, options.Venue);
                    break;
                case MenuOptions.Music:
                    options.MusicEnabled = !options.MusicEnabled;
                    break;
                case MenuOptions.Sound:
                    options.SoundEnabled = !options.SoundEnabled;
                    break;
                case MenuOptions.Sensitivity1:
                    options.Sensitivity1 = Next(sensitivities, options.Sensitivity1);
                    break;
                case MenuOptions.InvertYAxis1:
                    options.InvertYAxis1 = !options.InvertYAxis1;
                    break;
                case MenuOptions.Sensitivity2:
                    options.Sensitivity2 = Next(sensitivities, options.Sensitivity2);
                    break;
                case MenuOptions.InvertYAxis2:
                    options.InvertYAxis2 = !options.InvertYAxis2;
                    break;
                case MenuOptions.DisplayOptions:
                    // The display screen goes on top, and this one stays under it until that
                    // screen exits.
                    ScreenManager.AddScreen(new DisplayOptionsScreen());
                    break;
                case MenuOptions.Back:
                    // Back goes the same way as cancel, so both save.
                    OnCancel();
                    break;
            }
        }

        protected override void OnCancel()
        {
            SaveOptions();
            ExitScreen();
        }

        /// <summary>
        /// The display settings are DisplayOptionsScreen's, so the saved ones are kept.
        /// </summary>
        void SaveOptions()
        {
            // A second copy read from the file, holding whatever the display screen saved.
            DodgeThis.Options display = new DodgeThis.Options();
            display.Load();
            options.Resolution = display.Resolution;
            options.FullScreen = display.FullScreen;
            // Every other setting comes from this screen's copy.
            options.Save();
        }

        static string Next(string[] values, string value)
        {
            // An unknown value has index -1, so it steps to the first entry; the last value wraps,
            // so "high" (2) becomes (2 + 1) % 3 = 0, "low".
            return values[(Array.IndexOf(values, value) + 1) % values.Length];
        }

        /// <summary>
        /// The order must match the order of MenuEntries, since entry indices are cast to these
        /// values.
        /// </summary>
        enum MenuOptions
        {
            Players,
            Balls,
            MatchLength,
            Venue,
            Music,
            Sound,
            Sensitivity1,
            InvertYAxis1,
            Sensitivity2,
            InvertYAxis2,
            DisplayOptions,
            Back
        }
    }
}
