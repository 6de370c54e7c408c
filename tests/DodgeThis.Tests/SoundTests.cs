/*
 * Checks that saved audio options decide which cues screens create. With music on, a match plays
 * only its venue's theme and stops it on exit; with sound on, the win screen picks a venue cue;
 * with either off, no cue exists.
 */
using System;
using System.Collections.Generic;
using DodgeThis;
using GameStateManagement;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace DodgeThis.Tests
{
    /// <summary>
    /// Tests in this xUnit collection share the fixture and saved options and do not run in
    /// parallel.
    /// </summary>
    [Collection("game")]
    public class SoundTests
    {
        readonly GameFixture game;

        public SoundTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void MusicOptionStartsTheVenueThemeAndLeavingStopsIt()
        {
            GameFixture.SaveOptions(o => { o.MusicEnabled = true; o.Venue = "space"; });
            GameplayState match = new GameplayState();
            game.Reset(match);
            // Assert.Single fails unless the match holds exactly one cue, the theme.
            Cue theme = Assert.Single(GameFixture.Get<List<Cue>>(match, "sounds"));
            Assert.Equal("spacetheme", theme.Name);
            match.ExitScreen();
            Assert.True(theme.IsStopped);

            GameFixture.SaveOptions(o => o.MusicEnabled = false);
            // New screens are built after disabling music, so each reads the changed option.
            Assert.Null(GameFixture.Get<Cue>(new MainMenuScreen(), "backgroundMusic"));
            Assert.Empty(GameFixture.Get<List<Cue>>(new GameplayState(), "sounds"));
        }

        [Fact]
        public void SoundOptionSwitchesTheWinScreensCue()
        {
            GameFixture.SaveOptions(o => { o.SoundEnabled = true; o.Venue = "school"; });
            Assert.Equal("schoolbell", GameFixture.Get<Cue>(new WinScreen(Team.both, null), "victorySound").Name);
            GameFixture.SaveOptions(o => o.SoundEnabled = false);
            Assert.Null(GameFixture.Get<Cue>(new WinScreen(Team.both, null), "victorySound"));
        }
    }
}
