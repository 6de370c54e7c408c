using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Where a screen is in its life: coming on, shown, going off, or hidden under another.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// One layer of the ScreenManager's stack: a menu, the match, a popup.
    /// </summary>
    public abstract class GameScreen
    {
        bool otherScreenHasFocus;

        /// <summary>
        /// A popup lets the screens under it stay drawn.
        /// </summary>
        public bool IsPopup { get; protected set; }
        public TimeSpan TransitionOnTime { get; protected set; } = TimeSpan.Zero;
        public TimeSpan TransitionOffTime { get; protected set; } = TimeSpan.Zero;

        /// <summary>
        /// 0 when fully shown, 1 when fully gone.
        /// </summary>
        public float TransitionPosition { get; protected set; } = 1;

        public byte TransitionAlpha { get { return (byte)(255 - TransitionPosition * 255); } }
        public ScreenState ScreenState { get; protected set; } = ScreenState.TransitionOn;
        public bool IsExiting { get; protected set; }

        public bool IsActive
        {
            get { return !otherScreenHasFocus && (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active); }
        }

        public ScreenManager ScreenManager { get; internal set; }

        public virtual void LoadGraphicsContent(bool loadAllContent) { }

        /// <summary>
        /// Moves the transition on or off; a screen that exits is removed once it is off.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// True while the transition is still under way.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = time == TimeSpan.Zero ? 1 : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            TransitionPosition += delta * direction;
            if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        public virtual void HandleInput(GameTime gameTime, InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Starts the transition off; a screen without one goes at once.
        /// </summary>
        public virtual void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }
    }
}
