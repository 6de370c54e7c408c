/*
 * Two-value enum telling the Top side from the Bottom side.
 */
namespace DodgeThis
{
    public enum Side
    {
        Top, Bottom
    }
}
