namespace DodgeThis
{
    /// <summary>
    /// What each side of a GameCollision is.
    /// </summary>
    public enum OBJTYPE
    {
        IGNORED, DODGEBALL, PLAYER, WALL, ARENAFACE
    }
}
