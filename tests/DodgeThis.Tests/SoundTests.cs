using System;
using System.Collections.Generic;
using System.Threading;
using BallsEngine.Audio;
using DodgeThis;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DodgeThis.Tests
{
    [Collection("game")]
    public class SoundTests
    {
        readonly GameFixture game;

        public SoundTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void ACuePlaysFromTheBanksAndStops()
        {
            Cue cue = SoundEngine.PlayCue("nicecatch");
            SoundEngine.Update();
            Assert.Equal("nicecatch", cue.Name);
            Assert.True(cue.IsPlaying);

            SoundEngine.StopCue(cue);
            Assert.False(cue.IsPlaying);
            SoundEngine.StopCue(null);
        }

        [Fact]
        public void MusicOptionStartsTheMenuAndVenueThemesAndLeavingStopsThem()
        {
            GameFixture.SaveOptions(o => { o.MusicEnabled = true; o.Venue = "space"; });
            MainMenuScreen menu = new MainMenuScreen();
            game.Reset(new BackgroundScreen(), menu);
            game.Run(40);
            Cue menuMusic = GameFixture.Get<Cue>(menu, "backgroundMusic");
            Assert.Equal("endgame", menuMusic.Name);
            Assert.True(menuMusic.IsPlaying);

            // Play Game, then A on the loading screen once its short delay is over.
            menu.HandleInput(game.Frame(), GameFixture.Keys(Keys.Enter));
            game.Run(60);
            Thread.Sleep(300);
            game.Run(2, game.Top<LoadingScreen>(), GameFixture.Pad(PlayerIndex.One, Buttons.A));
            game.Run(1);
            Assert.True(menuMusic.IsStopped);
            GameplayState match = game.Top<GameplayState>();
            Cue theme = Assert.Single(GameFixture.Get<List<Cue>>(match, "sounds"));
            Assert.Equal("spacetheme", theme.Name);
            match.ExitScreen();
            Assert.True(theme.IsStopped);

            GameFixture.SaveOptions(o => o.MusicEnabled = false);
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
