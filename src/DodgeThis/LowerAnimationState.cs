/*
 * Lower-body animation states, covering idle, walking, running, strafing, dodging, catching and
 * blocking.
 */
namespace DodgeThis
{
    public enum LowerAnimationState
    {
        idle, walkForward, runForward, walkBackward, runBackward,strafeLeft,strafeRight,dodgeLeft,dodgeRight,catchBall,blockBall
    }
}
