/*
 * Upper-body animation states, including charging and releasing a throw, dodging, catching and
 * blocking.
 */
namespace DodgeThis
{
    public enum UpperAnimationState
    {
        idle, ready, chargeThrow, releaseThrow, dodgeLeft, dodgeRight, catchBall, blockBall
    }
}
