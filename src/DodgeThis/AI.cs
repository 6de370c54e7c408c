using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DodgeThis
{
    /// <summary>
    /// Plays a team's players that nobody controls.
    /// </summary>
    public class AI
    {
        int team;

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
        }
    }
}
