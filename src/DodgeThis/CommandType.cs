/*
 * Lists every command a player can issue, from movement through dodging, catching, throwing,
 * power-ups and switching players.
 */
namespace DodgeThis
{
    public enum CommandType
    {
        DoNothing,
        WalkForward,
        RunForward,
        WalkBackward,
        RunBackward,
        WalkLeft,
        RunLeft,
        WalkRight,
        RunRight,
        Dodge,
        Catch,
        Block,
        ChargeThrow,
        ReleaseThrow,
        UsePowerUp1,
        UsePowerUp2,
        UsePowerUp3,
        UsePowerUp4,
        SwitchControlledPlayerLeft,
        SwitchControlledPlayerRight,
        /// <summary>
        /// Comes after the other members, so its value, 20, equals the number of members before it.
        /// </summary>
        LastMember
    }
}
