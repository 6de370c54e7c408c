using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DodgeThis
{
    /// <summary>
    /// Plays a team's players that nobody controls, through what a human has: the player's Commands
    /// slots, its Yaw and IsBlocking. Each player's plan lives in its AI fields, so clearing them starts
    /// a fresh plan.
    /// </summary>
    public class AI
    {
        /// <summary>
        /// How far past the centre line a player's box still reaches a ball (box half width 6, ball 4).
        /// </summary>
        const float reach = 8;
        /// <summary>
        /// The X the defenders keep to, and how far they go to either side.
        /// </summary>
        const float backLine = 300;
        const float sideLine = 140;
        /// <summary>
        /// A ball arriving within this time, and passing this close, is coming at the player.
        /// </summary>
        static readonly TimeSpan reactionTime = TimeSpan.FromSeconds(0.35);
        const float hitDistance = 20;

        /// <summary>
        /// 0 plays blue, 1 red.
        /// </summary>
        int team;
        Random random = new Random();

        public Mode AImode { get; private set; }

        public AI(int team)
        {
            this.team = team;
            AImode = Mode.Balanced;
        }

        public void SetAttack() { AImode = Mode.Attack; }
        public void SetBalanced() { AImode = Mode.Balanced; }
        public void SetDefend() { AImode = Mode.Defend; }

        public void Update(GameTime gameTime, Player player, List<Dodgeball> balls, List<Player> teamBlue, List<Player> teamRed)
        {
            List<Player> opponents = team == 0 ? teamRed : teamBlue;
            List<Player> teammates = team == 0 ? teamBlue : teamRed;
            player.AItimer += gameTime.ElapsedGameTime;
            player.MoveTimer += gameTime.ElapsedGameTime;
            player.IsBlocking = false;

            Dodgeball threat = IncomingBall(player, balls);
            if (AImode == Mode.Balanced)
                player.AttackInBalanced = threat == null &&
                    (player.CarriedBall != null || NearestToFreeBall(player, balls, teammates));

            if (AImode == Mode.Attack || (AImode == Mode.Balanced && player.AttackInBalanced))
                Attack(player, balls, opponents);
            else
                Defend(player, threat);
        }

        /// <summary>
        /// Without a ball, goes for a free one on its side; with one, turns to a playing opponent,
        /// charges for a while and lets go.
        /// </summary>
        void Attack(Player player, List<Dodgeball> balls, List<Player> opponents)
        {
            if (player.CarriedBall == null)
            {
                if (player.whichBall < 0 || player.whichBall >= balls.Count || !IsFree(balls[player.whichBall]))
                    player.whichBall = FindFreeBall(player, balls);
                if (player.whichBall < 0)
                {
                    player.Commands[(int)CommandType.DoNothing] = true;
                    return;
                }
                Vector3 toBall = balls[player.whichBall].Position - player.Position;
                toBall.Y = 0;
                Face(player, toBall);
                player.Commands[(int)(toBall.Length() > 40 ? CommandType.RunForward : CommandType.WalkForward)] = true;
                return;
            }

            player.whichBall = -1;
            if (player.whichTarget < 0 || player.whichTarget >= opponents.Count || !opponents[player.whichTarget].IsPlaying)
            {
                player.whichTarget = PickTarget(opponents);
                // The charge lasts 1 to 2.5 seconds; AItimer counts it from here.
                player.AItimer = -TimeSpan.FromSeconds(1 + random.NextDouble() * 1.5);
            }
            if (player.whichTarget < 0)
            {
                player.Commands[(int)CommandType.DoNothing] = true;
                return;
            }
            Face(player, opponents[player.whichTarget].Position - player.Position);
            if (player.AItimer < TimeSpan.Zero)
            {
                player.Commands[(int)CommandType.ChargeThrow] = true;
            }
            else
            {
                // Leaving the charge slot empty throws; the next ball gets a new target.
                player.whichTarget = -1;
            }
        }

        /// <summary>
        /// Keeps to the back of its half, moving from side to side; catches, blocks or dodges a ball
        /// coming at it.
        /// </summary>
        void Defend(Player player, Dodgeball threat)
        {
            Face(player, new Vector3(team == 0 ? -1 : 1, 0, 0));
            if (threat != null)
            {
                if (player.CarriedBall == null && player.CanCatch)
                {
                    player.Commands[(int)CommandType.Catch] = true;
                }
                else if (player.CarriedBall != null)
                {
                    player.Commands[(int)CommandType.Block] = true;
                    player.IsBlocking = true;
                }
                else
                {
                    // Dodge to the side away from where the ball is heading.
                    Vector3 away = player.Position - threat.Position;
                    player.Commands[(int)CommandType.Dodge] = true;
                    player.Commands[(int)(Vector3.Dot(away, Right(player)) > 0 ? CommandType.WalkRight : CommandType.WalkLeft)] = true;
                }
                return;
            }

            if (player.moveDir < 0 || player.MoveTimer > TimeSpan.FromSeconds(3) || Math.Abs(player.Position.Z) > sideLine)
            {
                player.moveDir = player.Position.Z > sideLine ? 0 : player.Position.Z < -sideLine ? 1 : random.Next(2);
                player.MoveTimer = TimeSpan.Zero;
            }
            Vector3 move = new Vector3(0, 0, player.moveDir == 1 ? 1 : -1);
            float depth = Math.Abs(player.Position.X) - backLine;
            if (Math.Abs(depth) > 10)
                move.X = Math.Sign(player.Position.X) * -Math.Sign(depth) * 2;
            Move(player, move);
        }

        /// <summary>
        /// A live ball of the other team that will pass close to the player soon.
        /// </summary>
        Dodgeball IncomingBall(Player player, List<Dodgeball> balls)
        {
            foreach (Dodgeball ball in balls)
            {
                if (!ball.Live || ball.LastThrownBy == null || ball.LastThrownBy.Team == player.Team)
                    continue;
                Vector3 velocity = ball.CollisionSphere.RigidBody.Velocity;
                Vector3 toPlayer = player.Position - ball.Position;
                velocity.Y = toPlayer.Y = 0;
                float closing = velocity.LengthSquared() > 0 ? Vector3.Dot(toPlayer, velocity) / velocity.Length() : 0;
                if (closing <= 0 || closing > velocity.Length() * reactionTime.TotalSeconds)
                    continue;
                Vector3 passing = toPlayer - Vector3.Normalize(velocity) * closing;
                if (passing.Length() < hitDistance)
                    return ball;
            }
            return null;
        }

        /// <summary>
        /// Nobody carries it, it is not live, and it lies within reach of the player's half.
        /// </summary>
        bool IsFree(Dodgeball ball)
        {
            return ball.CarriedBy == null && !ball.Live && (team == 0 ? ball.Position.X > -reach : ball.Position.X < reach)
                && Math.Abs(ball.Position.Z) < 170 + reach;
        }

        int FindFreeBall(Player player, List<Dodgeball> balls)
        {
            int nearest = -1;
            for (int i = 0; i < balls.Count; i++)
            {
                if (IsFree(balls[i]) && (nearest < 0 ||
                    Vector3.Distance(balls[i].Position, player.Position) < Vector3.Distance(balls[nearest].Position, player.Position)))
                    nearest = i;
            }
            return nearest;
        }

        /// <summary>
        /// In Balanced mode the playing teammate nearest a free ball goes for it.
        /// </summary>
        bool NearestToFreeBall(Player player, List<Dodgeball> balls, List<Player> teammates)
        {
            int ball = FindFreeBall(player, balls);
            if (ball < 0)
                return false;
            foreach (Player mate in teammates)
            {
                if (mate != player && mate.IsPlaying && mate.AttachedCamera == null && mate.CarriedBall == null &&
                    Vector3.Distance(mate.Position, balls[ball].Position) < Vector3.Distance(player.Position, balls[ball].Position))
                    return false;
            }
            return true;
        }

        int PickTarget(List<Player> opponents)
        {
            List<int> playing = new List<int>();
            for (int i = 0; i < opponents.Count; i++)
            {
                if (opponents[i].IsPlaying)
                    playing.Add(i);
            }
            return playing.Count == 0 ? -1 : playing[random.Next(playing.Count)];
        }

        /// <summary>
        /// Turns the player so that its forward (Vector3.Forward turned by Yaw + 180 degrees) points along
        /// direction.
        /// </summary>
        static void Face(Player player, Vector3 direction)
        {
            if (direction.X != 0 || direction.Z != 0)
                player.Yaw = (float)Math.Atan2(direction.X, direction.Z);
        }

        static Vector3 Forward(Player player)
        {
            return new Vector3((float)Math.Sin(player.Yaw), 0, (float)Math.Cos(player.Yaw));
        }

        static Vector3 Right(Player player)
        {
            return new Vector3(-(float)Math.Cos(player.Yaw), 0, (float)Math.Sin(player.Yaw));
        }

        /// <summary>
        /// Walks along the world direction with the player's own move slots: forward or back, left or
        /// right, whichever is nearer.
        /// </summary>
        static void Move(Player player, Vector3 direction)
        {
            float forward = Vector3.Dot(direction, Forward(player));
            float right = Vector3.Dot(direction, Right(player));
            CommandType command;
            if (Math.Abs(forward) >= Math.Abs(right))
                command = forward > 0 ? CommandType.WalkForward : CommandType.WalkBackward;
            else
                command = right > 0 ? CommandType.WalkRight : CommandType.WalkLeft;
            player.Commands[(int)command] = true;
        }
    }
}
