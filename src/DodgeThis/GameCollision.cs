
/*
 * Records one collision's two object kinds and owners; both kinds default to IGNORED.
 */
namespace DodgeThis
{
    public class GameCollision
    {
        public OBJTYPE A = OBJTYPE.IGNORED;
        public OBJTYPE B = OBJTYPE.IGNORED;
        /// <summary>
        /// Set only for dodgeballs and players, otherwise left null.
        /// </summary>
        public object A_Owner;
        public object B_Owner;
    }
}
