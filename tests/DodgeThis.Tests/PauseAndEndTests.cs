/*
 * Checks pausing, quitting to the title and how a match is judged when it ends. Winner builds a
 * three-a-side match with every AI on defend and benches all but the given counts on each team. It
 * then sets the remaining clock through its field, runs two frames, and returns the win screen's
 * background texture name, or null if no win screen opened. The win-screen test moves the screen's
 * startTime back in real time so its input delay has already passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DodgeThis;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DodgeThis.Tests
{
    [Collection("game")]
    public class PauseAndEndTests
    {
        readonly GameFixture game;

        public PauseAndEndTests(GameFixture game)
        {
            this.game = game;
        }

        static TimeSpan Clock(GameplayState match)
        {
            return GameFixture.Get<TimeSpan>(match, "matchLength");
        }

        string[] ScreenNames()
        {
            return game.Screens.GetScreens().Select(s => s.GetType().Name).ToArray();
        }

        [Fact]
        public void PauseHoldsTheClockAndResumeGoesOn()
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 1);
            GameplayState match = game.StartMatch();
            // Start on pad two also pauses, not only pad one.
            game.Press(match, GameFixture.Pad(PlayerIndex.Two, Buttons.Start));
            PauseMenuScreen pause = game.Top<PauseMenuScreen>();
            TimeSpan clock = Clock(match);
            // Sixty frames with the pause menu open leave the clock exactly where it was.
            game.Run(60);
            Assert.Equal(clock, Clock(match));

            // A picks the first entry, which resumes. After the transition only the match is left,
            // and its clock has run on.
            game.Press(pause, GameFixture.Pad(PlayerIndex.One, Buttons.A));
            Assert.Equal(new[] { "GameplayState" }, ScreenNames());
            Assert.True(Clock(match) < clock);
        }

        [Fact]
        public void QuitGameAsksThenReturnsToTheMainMenu()
        {
            GameFixture.SaveOptions(o => { o.NumberOfPlayers = 1; o.MusicEnabled = true; });
            GameplayState match = game.StartMatch();
            // Single expects the match to hold exactly one cue, its music, and fails otherwise.
            Cue theme = GameFixture.Get<List<Cue>>(match, "sounds").Single();
            game.Press(match, GameFixture.Keys(Keys.Escape));
            PauseMenuScreen pause = game.Top<PauseMenuScreen>();
            // Down then Enter picks the second entry, quitting, which opens a message box.
            game.Press(pause, GameFixture.Keys(Keys.Down));
            game.Press(pause, GameFixture.Keys(Keys.Enter));

            // B keeps the pause menu.
            game.Press(game.Top<MessageBoxScreen>(), GameFixture.Pad(PlayerIndex.One, Buttons.B));
            Assert.Equal(new[] { "GameplayState", "PauseMenuScreen" }, ScreenNames());

            game.Press(pause, GameFixture.Keys(Keys.Enter));
            // A confirms the quit. Forty more frames let the match screens close and the title
            // screens open.
            game.Press(game.Top<MessageBoxScreen>(), GameFixture.Pad(PlayerIndex.One, Buttons.A));
            game.Run(40);
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, ScreenNames());
            Assert.True(theme.IsStopped);
        }

        /// <summary>
        /// Holds the match Winner built last, so a test can look into it after Winner returns.
        /// </summary>
        GameplayState lastMatch;

        /// <summary>
        /// The win screen that opens when a match ends with these players still in.
        /// </summary>
        string Winner(int bluePlaying, int redPlaying, TimeSpan clock)
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 3);
            GameplayState match = lastMatch = game.StartMatch();
            foreach (AI ai in GameFixture.Get<AI[]>(match, "smarts"))
                ai.SetDefend();
            List<Player> blue = GameFixture.Get<List<Player>>(match, "teamBlue");
            List<Player> red = GameFixture.Get<List<Player>>(match, "teamRed");
            for (int i = 0; i < 3; i++)
            {
                // The first n players of each team stay in and the rest are benched. Worked: 2 and
                // 1 leave blue[0], blue[1] and red[0] in.
                blue[i].IsPlaying = i < bluePlaying;
                red[i].IsPlaying = i < redPlaying;
            }
            GameFixture.Set(match, "matchLength", clock);
            // Two frames (33 ms) are enough to use up a 10 ms clock and let the match judge.
            game.Run(2);
            WinScreen win = game.Top<WinScreen>();
            return win == null ? null : GameFixture.Get<Texture2D>(win, "background").Name;
        }

        [Fact]
        public void WhenTimeRunsOutMorePlayersInWinsAndEqualIsATie()
        {
            // Under ten seconds left the clock turns red.
            Assert.Null(Winner(2, 1, TimeSpan.FromSeconds(9)));
            Assert.Equal(Color.Red, GameFixture.Get<BallsEngine.Graphics.Font>(lastMatch, "time").Tint);
            // With 10 ms left the clock runs out in those frames, and the side with more players
            // in wins. At 2 and 2 it is a tie.
            Assert.Equal("Content/Sprites/blueWinScreen", Winner(2, 1, TimeSpan.FromMilliseconds(10)));
            Assert.Equal("Content/Sprites/redWinScreen", Winner(1, 3, TimeSpan.FromMilliseconds(10)));
            Assert.Equal("Content/Sprites/tieWinScreen", Winner(2, 2, TimeSpan.FromMilliseconds(10)));
            // With a minute still left, a team with nobody in loses at once.
            Assert.Equal("Content/Sprites/redWinScreen", Winner(0, 1, TimeSpan.FromMinutes(1)));
        }

        [Fact]
        public void WinScreenPlaysAgainOrReturnsToTitleAfterItsDelay()
        {
            // Red has nobody in, so the win screen opens at once.
            Winner(1, 0, TimeSpan.FromMinutes(1));
            GameplayState first = game.Top<GameplayState>();
            WinScreen win = game.Top<WinScreen>();

            // Selections in its first two seconds are ignored.
            game.Press(win, GameFixture.Keys(Keys.Enter));
            Assert.Same(win, game.Top<WinScreen>());

            // startTime is compared with the real clock, so it is moved 3 s back, past the
            // two-second delay.
            GameFixture.Set(win, "startTime", DateTime.Now.AddSeconds(-3));
            // The match takes two seconds to go off before the next one opens.
            game.Press(win, GameFixture.Keys(Keys.Enter));
            // 140 frames is about 2.3 s, enough for the two-second close and the next match to
            // open.
            game.Run(140);
            GameplayState again = game.Top<GameplayState>();
            Assert.NotSame(first, again);
            // The new match opens with its countdown on top, as from the menu.
            Assert.Equal(new[] { "GameplayState", "GameStartScreen" }, ScreenNames());

            Winner(0, 1, TimeSpan.FromMinutes(1));
            win = game.Top<WinScreen>();
            GameFixture.Set(win, "startTime", DateTime.Now.AddSeconds(-3));
            // Down moves to the second entry, which returns to the title screens.
            game.Press(win, GameFixture.Keys(Keys.Down));
            game.Press(win, GameFixture.Keys(Keys.Enter));
            game.Run(140);
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, ScreenNames());
        }
    }
}
