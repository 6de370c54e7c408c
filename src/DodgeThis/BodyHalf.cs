/*
 * Two-value enum separating the upper and lower halves of a body.
 */
namespace DodgeThis
{
    public enum BodyHalf
    {
        upper, lower
    }
}
