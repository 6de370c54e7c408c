/*
 * Keeps two snapshots of each device, this frame's and last frame's, and reports a press only when
 * something is down now and was up before. Update must run once a frame before any of the menu
 * properties are read, or a press is seen twice or missed. The menu properties combine keyboard
 * keys with buttons on the first two gamepads.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// This frame's and last frame's keyboard, mouse and gamepads, and the menu actions read from them.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Only these two gamepads are read, and only they have entries in the dictionaries.
        /// </summary>
        static readonly PlayerIndex[] pads = { PlayerIndex.One, PlayerIndex.Two };

        public KeyboardState CurrentKeyboardState;
        public KeyboardState LastKeyboardState;
        public MouseState CurrentMouseState;
        public MouseState LastMouseState;
        public readonly Dictionary<PlayerIndex, GamePadState> CurrentGamePadState = new Dictionary<PlayerIndex, GamePadState>();
        public readonly Dictionary<PlayerIndex, GamePadState> LastGamePadState = new Dictionary<PlayerIndex, GamePadState>();

        public InputState()
        {
            // Both dictionaries get an entry for each pad up front, so indexing by a pad never
            // misses.
            foreach (PlayerIndex pad in pads)
                CurrentGamePadState[pad] = LastGamePadState[pad] = new GamePadState();
        }

        public void Update()
        {
            // Last frame's state is kept before the new reading replaces it.
            LastKeyboardState = CurrentKeyboardState;
            LastMouseState = CurrentMouseState;
            CurrentKeyboardState = Keyboard.GetState();
            CurrentMouseState = Mouse.GetState();
            foreach (PlayerIndex pad in pads)
            {
                LastGamePadState[pad] = CurrentGamePadState[pad];
                CurrentGamePadState[pad] = GamePad.GetState(pad);
            }
        }

        public bool MenuUp
        {
            // A push of the left thumbstick counts as a button, so it moves through the menu the
            // same way as the D-pad.
            get { return IsNewKeyPress(Keys.Up) || IsNewButtonPress(Buttons.DPadUp) || IsNewButtonPress(Buttons.LeftThumbstickUp); }
        }

        public bool MenuDown
        {
            get { return IsNewKeyPress(Keys.Down) || IsNewButtonPress(Buttons.DPadDown) || IsNewButtonPress(Buttons.LeftThumbstickDown); }
        }

        public bool MenuSelect
        {
            get { return IsNewKeyPress(Keys.Space) || IsNewKeyPress(Keys.Enter) || IsNewButtonPress(Buttons.A); }
        }

        public bool MenuCancel
        {
            get { return IsNewKeyPress(Keys.Escape) || IsNewButtonPress(Buttons.B); }
        }

        public bool PauseGame
        {
            // Escape both cancels a menu and pauses the match, so which one it does depends on the
            // screen that has the input.
            get { return IsNewKeyPress(Keys.Escape) || IsNewButtonPress(Buttons.Start) || IsNewButtonPress(Buttons.Back); }
        }

        public bool IsNewKeyPress(Keys key)
        {
            return CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key);
        }

        /// <summary>
        /// A new press on either gamepad.
        /// </summary>
        bool IsNewButtonPress(Buttons button)
        {
            foreach (PlayerIndex pad in pads)
            {
                if (CurrentGamePadState[pad].IsButtonDown(button) && LastGamePadState[pad].IsButtonUp(button))
                    return true;
            }
            return false;
        }

        public bool MouseRightClicked()
        {
            // True only on the frame the right button goes down.
            return CurrentMouseState.RightButton == ButtonState.Pressed && LastMouseState.RightButton == ButtonState.Released;
        }

        /// <summary>
        /// Puts the mouse back at the window's centre, so the next frame reads only fresh movement.
        /// </summary>
        public void ResetMousePosition()
        {
            Mouse.SetPosition(BallsEngine.Graphics.GraphicsEngine.Width / 2, BallsEngine.Graphics.GraphicsEngine.Height / 2);
            // Reading the state again makes the centre the current position, so the next Update
            // moves it into LastMouseState and the difference between the two frames is only the
            // movement since the reset.
            CurrentMouseState = Mouse.GetState();
        }
    }
}
