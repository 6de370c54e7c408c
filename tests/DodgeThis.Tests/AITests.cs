/*
 * Starts a two-a-side match through the shared GameFixture and reads the match's AI controllers,
 * team lists and balls back by field name. It then steps frames and checks what the AI-run players
 * do. One test sets the first AI to attack and the second to defend, and waits for blue[1] to
 * throw. The other sets both AIs to defend and sends balls flat at red[1], first expecting a catch
 * and then a dodge.
 */
using System.Collections.Generic;
using System.Linq;
using DodgeThis;
using Microsoft.Xna.Framework;
using Xunit;

namespace DodgeThis.Tests
{
    [Collection("game")]
    public class AITests
    {
        readonly GameFixture game;
        GameplayState match;
        AI[] smarts;
        List<Player> blue;
        List<Player> red;
        List<Dodgeball> balls;

        public AITests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Options must be saved before StartMatch, because the new GameplayState takes its team
        /// size from them. The field reads must come after, since they look into that new match.
        /// </summary>
        void Start()
        {
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 2);
            match = game.StartMatch();
            smarts = GameFixture.Get<AI[]>(match, "smarts");
            blue = GameFixture.Get<List<Player>>(match, "teamBlue");
            red = GameFixture.Get<List<Player>>(match, "teamRed");
            balls = GameFixture.Get<List<Dodgeball>>(match, "balls");
        }

        [Fact]
        public void AnAttackerFetchesAFreeBallAndThrowsItAtAnOpponent()
        {
            Start();
            smarts[0].SetAttack();
            smarts[1].SetDefend();

            Dodgeball thrown = null;
            // 900 frames at 1/60 s each is 15 s of game time. The loop stops at the first live
            // ball credited to blue[1].
            for (int i = 0; i < 900 && thrown == null; i++)
            {
                game.Run(1);
                thrown = balls.FirstOrDefault(b => b.Live && b.LastThrownBy == blue[1]);
            }
            Assert.NotNull(thrown);
            // A velocity below -300 on X means the ball is flying toward -X, the side red[1]
            // starts on in the other test.
            Assert.True(thrown.CollisionSphere.RigidBody.Velocity.X < -300);
        }

        /// <summary>
        /// A live blue ball sent flat at the red AI player from 150 units in front of it, where no other
        /// player stands.
        /// </summary>
        Dodgeball ThrowAt(Player target, Dodgeball ball)
        {
            Vector3 start = target.Position + new Vector3(150, 33, 0);
            GameFixture.Launch(ball, start, new Vector3(-600, 0, 0));
            ball.Live = true;
            ball.LastThrownBy = blue[0];
            return ball;
        }

        [Fact]
        public void ADefenderCatchesABallComingAtItOrDodgesWhenItCannot()
        {
            Start();
            smarts[0].SetDefend();
            smarts[1].SetDefend();

            // Blue's player and red's player are put well apart, so only the thrown ball reaches
            // red[1].
            blue[1].Position = new Vector3(300, -3, 100);
            red[1].Position = new Vector3(-300, -3, -60);
            // Setting the time since the last catch to the full gap makes a catch allowed at once.
            red[1].TimeSinceLastCatch = Player.TimeBetweenCatches;
            Dodgeball ball = ThrowAt(red[1], balls[0]);
            game.Run(40);
            Assert.True(red[1].IsPlaying);
            Assert.Same(ball, red[1].CarriedBall);

            // Just after a catch it can't catch again: empty-handed, it dodges.
            red[1].ReleaseBall();
            // The caught ball is parked at rest away from red[1], so it can't be picked up or hit
            // anything during the dodge check.
            GameFixture.Launch(ball, new Vector3(-100, 4, 150), Vector3.Zero);
            // blue[0] is credited with every ThrowAt ball, and BallPlayTests expects a catch to
            // put the thrower out, so it is brought back in.
            blue[0].IsPlaying = true;
            ThrowAt(red[1], balls[1]);
            bool dodged = false;
            for (int i = 0; i < 40; i++)
            {
                game.Run(1);
                // The flag is ORed in each frame because Dodging is true only while the clip
                // plays, and that may end before the loop does.
                dodged |= red[1].Dodging;
            }
            Assert.True(dodged);
            Assert.True(red[1].IsPlaying);
        }
    }
}
