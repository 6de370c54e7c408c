/*
 * Follows a match from the main menu's Play Game, through the loading screen and countdown, into
 * play. It then checks what the sticks, shoulders, Y and X do to the controlled player. Most tests
 * save options, call StartMatch so the countdown is already over, and pass pad input to the match
 * through the fixture's Run. Expected positions and angles come from the fixture's frame step. The
 * game counts each frame as 16 ms, the whole milliseconds in the 166666-tick step.
 */
using System.Collections.Generic;
using System.Threading;
using BallsEngine.GameObjects2D;
using BallsEngine.Graphics;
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
    public class MatchTests
    {
        readonly GameFixture game;

        public MatchTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Pad one only, with both triggers at zero; the left stick moves and the right stick
        /// looks.
        /// </summary>
        static InputState Stick(Vector2 left, Vector2 right, params Buttons[] buttons)
        {
            return GameFixture.Pad(PlayerIndex.One, new GamePadState(left, right, 0, 0, buttons));
        }

        [Fact]
        public void PlayGameWaitsForAOnPadOneThenCountsDownToTheMatch()
        {
            // Music is switched on so the menu has a background cue to check and later see
            // stopped.
            GameFixture.SaveOptions(o => o.MusicEnabled = true);
            MainMenuScreen menu = new MainMenuScreen();
            game.Reset(new BackgroundScreen(), menu);
            game.Run(40);
            Cue menuMusic = GameFixture.Get<Cue>(menu, "backgroundMusic");
            Assert.Equal("endgame", menuMusic.Name);

            // Enter picks the highlighted first entry, Play Game. After 60 frames of transition,
            // the loading screen is expected to be the only screen left.
            game.Press(menu, GameFixture.Keys(Keys.Enter));
            game.Run(60);
            LoadingScreen loading = game.Top<LoadingScreen>();
            Assert.Equal(new[] { loading }, game.Screens.GetScreens());

            // A counts once the loading screen's short delay is over; the menu music stops then.
            Thread.Sleep(300);
            game.Run(2, loading, GameFixture.Pad(PlayerIndex.One, Buttons.A));
            game.Run(1);
            Assert.True(menuMusic.IsStopped);
            GameplayState match = game.Top<GameplayState>();
            GameStartScreen countdown = game.Top<GameStartScreen>();
            Assert.NotNull(countdown);
            // The two views split the back buffer, blue's on top.
            Viewport upper = GameFixture.Get<Viewport>(match, "viewOne");
            Viewport lower = GameFixture.Get<Viewport>(match, "viewTwo");
            // The lower view starting at the upper view's height means the two views touch with no
            // gap or overlap.
            Assert.Equal(upper.Height, lower.Y);
            Assert.True(lower.Bounds.Bottom <= game.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);

            List<string> shown = new List<string>();
            // 300 frames is 5 s. The sprite is read again each frame, and each new state is kept
            // in the order it first appears, so the assert checks both the order and that no other
            // state showed.
            for (int i = 0; i < 300; i++)
            {
                Sprite number = GameFixture.Get<Sprite>(countdown, "countdown");
                if (!shown.Contains(number.CurrentState))
                    shown.Add(number.CurrentState);
                game.Run(1);
            }
            Assert.Equal(new[] { "three", "two", "one", "go" }, shown);
            Assert.Null(game.Top<GameStartScreen>());
            // The clock starts once the countdown is gone.
            Assert.True(GameFixture.Get<System.TimeSpan>(match, "matchLength") > new System.TimeSpan(0, 2, 58));
        }

        [Fact]
        public void LeftStickWalksOrRunsOnlyInsideThePlayersHalf()
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 1);
            GameplayState match = game.StartMatch();
            Player blue = GameFixture.Get<Player[]>(match, "controlledPlayers")[0];
            Vector3 start = blue.Position;

            // Blue faces the centre line (-X): a full stick runs 0.1 units a millisecond, half walks 0.03.
            // A frame's command is taken by the next frame's update.
            game.Run(31, match, Stick(new Vector2(0, 1), Vector2.Zero));
            game.Run(1);
            Assert.Equal(start.X - 31 * 16 * 0.1f, blue.Position.X, 1);
            game.Run(30, match, Stick(new Vector2(0, 0.5f), Vector2.Zero));
            game.Run(1);
            Assert.Equal(start.X - 31 * 16 * 0.1f - 30 * 16 * 0.03f, blue.Position.X, 1);

            // A step that would cross the centre line is dropped whole.
            blue.Position = new Vector3(1, -3, 0);
            game.Run(10, match, Stick(new Vector2(0, 1), Vector2.Zero));
            Assert.Equal(1, blue.Position.X);
        }

        [Fact]
        public void RightStickTurnsAndLooksBySensitivityAndInvert()
        {
            GameFixture.SaveOptions(o => { o.NumberOfPlayers = 1; o.Sensitivity1 = "low"; o.InvertYAxis1 = true; });
            GameplayState match = game.StartMatch();
            Player blue = GameFixture.Get<Player[]>(match, "controlledPlayers")[0];
            Camera camera = blue.AttachedCamera;
            float yaw = blue.Yaw;

            // Ten frames of a full right stick on low sensitivity. Worked: 10 × 10 × 0.005° × 16 =
            // 8°, about 0.1396 rad, taken off the yaw. With the Y axis inverted, a push up gives a
            // negative pitch.
            game.Run(10, match, Stick(Vector2.Zero, new Vector2(1, 1)));
            Assert.Equal(yaw - 10 * 10 * MathHelper.ToRadians(0.005f) * 16, blue.Yaw, 4);
            Assert.True(camera.Pitch < 0);
        }

        [Fact]
        public void ShouldersSwitchToTheNextOrPreviousPlayerStillPlaying()
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 3);
            GameplayState match = game.StartMatch();
            List<Player> blue = GameFixture.Get<List<Player>>(match, "teamBlue");
            Player[] controlled = GameFixture.Get<Player[]>(match, "controlledPlayers");
            Camera camera = blue[0].AttachedCamera;
            // blue[1] is benched so the shoulder buttons have to skip it. One frame passes first.
            blue[1].IsPlaying = false;
            game.Run(1);

            game.Run(1, match, Stick(Vector2.Zero, Vector2.Zero, Buttons.RightShoulder));
            game.Run(1);
            // The camera moves with control, so the player left behind no longer has one.
            Assert.Same(blue[2], controlled[0]);
            Assert.Same(camera, blue[2].AttachedCamera);
            Assert.Null(blue[0].AttachedCamera);

            // Going back from blue[2] also skips the benched blue[1] and lands on blue[0].
            game.Run(1, match, Stick(Vector2.Zero, Vector2.Zero, Buttons.LeftShoulder));
            game.Run(1);
            Assert.Same(blue[0], controlled[0]);
            Assert.Same(camera, blue[0].AttachedCamera);
        }

        [Fact]
        public void YCyclesTheTeamsAIModeAndTheHudShowsItWithTheTeamAndTheBall()
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 2);
            GameplayState match = game.StartMatch();
            AI red = GameFixture.Get<AI[]>(match, "smarts")[1];
            HUD redHud = GameFixture.Get<HUD[]>(match, "huds")[1];
            List<Player> redTeam = GameFixture.Get<List<Player>>(match, "teamRed");
            // A target is set first so the test can see Y clear it to -1.
            redTeam[1].whichTarget = 0;

            // Each Y press comes with one frame. Per the asserts, the first press gives Defend
            // (HUD mode 2) and the second returns to Attack (HUD mode 0).
            game.Run(1, match, GameFixture.Pad(PlayerIndex.Two, Buttons.Y));
            Assert.Equal(Mode.Defend, red.AImode);
            Assert.Equal(2, redHud.mode);
            Assert.Equal(-1, redTeam[1].whichTarget);
            game.Run(1);
            game.Run(1, match, GameFixture.Pad(PlayerIndex.Two, Buttons.Y));
            Assert.Equal(Mode.Attack, red.AImode);
            Assert.Equal(0, redHud.mode);

            // One red player is benched and the other is given a ball. Two frames let the HUD show
            // one active icon, one inactive icon and the ball.
            redTeam[1].IsPlaying = false;
            redTeam[0].PickUpBall(GameFixture.Get<List<Dodgeball>>(match, "balls")[0]);
            game.Run(2);
            Sprite[] icons = GameFixture.Get<Sprite[]>(redHud, "playersOnTeam");
            Assert.Equal(new[] { "active", "inactive" }, new[] { icons[0].CurrentState, icons[1].CurrentState });
            Assert.True(GameFixture.Get<bool>(redHud, "hasBall"));
        }

        [Fact]
        public void DodgeSlidesSidewaysUntilItsClipEnds()
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 1);
            GameplayState match = game.StartMatch();
            Player blue = GameFixture.Get<Player[]>(match, "controlledPlayers")[0];
            Vector3 start = blue.Position;

            // X with the left stick pushed left starts a dodge. After 20 frames the clip is still
            // running; by 40 it has ended, and the player has moved toward +Z.
            game.Run(1, match, Stick(new Vector2(-1, 0), Vector2.Zero, Buttons.X));
            // The clip lasts 0.8 s at double speed, 24 frames, though both halves play it.
            game.Run(20);
            Assert.True(blue.Dodging);
            Assert.Equal("dodgeLeft", blue.CurrentUpperAnimation);
            game.Run(20);
            Assert.False(blue.Dodging);
            Assert.True(blue.Position.Z > start.Z);
        }
    }
}
