using System.Collections.Generic;
using BallsEngine.Graphics;
using DodgeThis;
using GameStateManagement;
using Microsoft.Xna.Framework;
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

        static InputState Stick(Vector2 left, Vector2 right, params Buttons[] buttons)
        {
            return GameFixture.Pad(PlayerIndex.One, new GamePadState(left, right, 0, 0, buttons));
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
            blue[1].IsPlaying = false;
            game.Run(1);

            game.Run(1, match, Stick(Vector2.Zero, Vector2.Zero, Buttons.RightShoulder));
            game.Run(1);
            Assert.Same(blue[2], controlled[0]);
            Assert.Same(camera, blue[2].AttachedCamera);
            Assert.Null(blue[0].AttachedCamera);

            game.Run(1, match, Stick(Vector2.Zero, Vector2.Zero, Buttons.LeftShoulder));
            game.Run(1);
            Assert.Same(blue[0], controlled[0]);
            Assert.Same(camera, blue[0].AttachedCamera);
        }

        [Fact]
        public void DodgeSlidesSidewaysUntilItsClipEnds()
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 1);
            GameplayState match = game.StartMatch();
            Player blue = GameFixture.Get<Player[]>(match, "controlledPlayers")[0];
            Vector3 start = blue.Position;

            game.Run(1, match, Stick(new Vector2(-1, 0), Vector2.Zero, Buttons.X));
            game.Run(10);
            Assert.True(blue.Dodging);
            Assert.Equal("dodgeLeft", blue.CurrentUpperAnimation);

            // The clip lasts 0.8 s at double speed: the dodge is over well within 30 more frames.
            game.Run(30);
            Assert.False(blue.Dodging);
            Assert.True(blue.Position.Z > start.Z);
        }
    }
}
