/*
 * Three-way setting ordered Attack, then Balanced, then Defend.
 */
namespace DodgeThis
{
    public enum Mode
    {
        Attack, Balanced, Defend
    }
}
