/*
 * Chooses between keyboard-and-mouse input and gamepad input.
 */
namespace DodgeThis
{
    public enum ControlMode
    {
        KeyboardMouse,
        Gamepad        
    }   
}
