/*
 * Covers throws, hits, catches, blocks, floor bounces and pick-ups in a live match. Start saves
 * the team size, opens a match through the fixture and sets every AI to defend. Each test then
 * hands gamepad states to the match for a set number of frames and checks IsPlaying, CarriedBall,
 * CarriedBy and Live. Pad one drives blue's controlled player and pad two drives red's.
 */
using System.Collections.Generic;
using DodgeThis;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DodgeThis.Tests
{
    [Collection("game")]
    public class BallPlayTests
    {
        readonly GameFixture game;
        GameplayState match;
        List<Player> blue;
        List<Player> red;
        List<Dodgeball> balls;

        public BallPlayTests(GameFixture game)
        {
            this.game = game;
        }

        void Start(int players)
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = players);
            match = game.StartMatch();
            foreach (AI ai in GameFixture.Get<AI[]>(match, "smarts"))
                ai.SetDefend();
            blue = GameFixture.Get<List<Player>>(match, "teamBlue");
            red = GameFixture.Get<List<Player>>(match, "teamRed");
            balls = GameFixture.Get<List<Dodgeball>>(match, "balls");
        }

        /// <summary>
        /// Blue's controlled player, facing red's across the court, throws at full charge with the
        /// camera looking a little down.
        /// </summary>
        void FullChargeThrow()
        {
            // The GamePadState arguments are left stick, right stick, left trigger, right trigger
            // and buttons. So this holds the right trigger fully down for 200 frames, about 3.3 s.
            // The two empty frames that follow release it, and after them the ball is expected to
            // be live and credited to blue[0].
            blue[0].PickUpBall(balls[0]);
            // A slightly negative pitch aims the throw a little down.
            blue[0].AttachedCamera.Pitch = -0.1f;
            game.Run(200, match, GameFixture.Pad(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 1f, new Buttons[0])));
            game.Run(2);
            Assert.True(balls[0].Live);
            Assert.Same(blue[0], balls[0].LastThrownBy);
        }

        [Fact]
        public void AThrowFromTheOtherTeamPutsOutThePlayerItHits()
        {
            // With one player a team, putting red[0] out leaves red with nobody in, so a WinScreen
            // is expected on top.
            Start(1);
            FullChargeThrow();
            game.Run(40);
            Assert.False(red[0].IsPlaying);
            Assert.False(balls[0].Live);
            Assert.NotNull(game.Top<WinScreen>());
        }

        [Fact]
        public void ACatchPutsOutTheThrowerAndBringsBackABenchedTeammate()
        {
            Start(2);
            // Red's second player is benched, and two frames pass, before the throw, so the catch
            // has someone to bring back.
            red[1].IsPlaying = false;
            game.Run(2);
            FullChargeThrow();
            // Red presses B while the ball is on its way; the catch window lasts 600 ms.
            game.Run(1, match, GameFixture.Pad(PlayerIndex.Two, Buttons.B));
            game.Run(40);

            Assert.True(red[0].IsPlaying);
            Assert.Same(balls[0], red[0].CarriedBall);
            Assert.False(blue[0].IsPlaying);
            Assert.True(red[1].IsPlaying);
        }

        [Fact]
        public void ABlockStopsTheHit()
        {
            Start(1);
            // Red must hold a ball to block. The block is the left trigger (third argument) held
            // on pad two for all 40 frames while the full-charge throw flies.
            red[0].PickUpBall(balls[1]);
            blue[0].PickUpBall(balls[0]);
            blue[0].AttachedCamera.Pitch = -0.1f;
            game.Run(200, match, GameFixture.Pad(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 1f, new Buttons[0])));
            InputState block = GameFixture.Pad(PlayerIndex.Two, new GamePadState(Vector2.Zero, Vector2.Zero, 1f, 0f, new Buttons[0]));
            game.Run(40, match, block);
            Assert.True(red[0].IsPlaying);
            // The ball goes dead on the block instead of putting red[0] out.
            Assert.False(balls[0].Live);
        }

        [Fact]
        public void ALiveBallDiesOnTheFloorOnlyAfter250Milliseconds()
        {
            Start(1);
            Dodgeball ball = balls[2];
            // The ball starts 20 up and falls at 250 with no sideways speed.
            GameFixture.Launch(ball, new Vector3(100, 20, 0), new Vector3(0, -250, 0));
            ball.Live = true;
            ball.LastThrownBy = red[0];

            // It meets the floor within a few frames and bounces up, still live.
            game.Run(6);
            Assert.True(ball.CollisionSphere.RigidBody.Velocity.Y > 0);
            Assert.True(ball.Live);
            // 120 frames is 2 s, well past the 250 ms the ball stays live after touching the
            // floor.
            game.Run(120);
            Assert.False(ball.Live);
        }

        [Fact]
        public void ADeadBallIsPickedUpByThePlayerWhoWalksIntoIt()
        {
            Start(1);
            // The ball lies at rest in blue's half. A left stick at (0,1) walks blue[0] forward,
            // toward -X, for 40 frames until it runs into the ball.
            GameFixture.Launch(balls[0], new Vector3(200, 4, -100), Vector3.Zero);
            game.Run(40, match, GameFixture.Pad(PlayerIndex.One, new GamePadState(new Vector2(0, 1), Vector2.Zero, 0f, 0f, new Buttons[0])));
            Assert.Same(balls[0], blue[0].CarriedBall);
            Assert.Same(blue[0], balls[0].CarriedBy);

            // Released 40 up, it drops from the hand once the player has stepped away.
            blue[0].Position += new Vector3(0, 40, 0);
            game.Run(1);
            blue[0].ReleaseBall();
            blue[0].Position += new Vector3(0, 0, 40);
            game.Run(20);
            Assert.Null(balls[0].CarriedBy);
            Assert.True(balls[0].Position.Y < 20);
        }
    }
}
