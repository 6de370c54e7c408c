/*
 * Red or blue team, plus a third value, both, naming them together.
 */
namespace DodgeThis
{
    public enum Team
    {
        red, blue, both
    }
}
