#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BallsEngine.Graphics;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    internal abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// Entry text by index; the index here is what OnSelectEntry receives and what
        /// selectedEntry points at.
        /// </summary>
        List<string> menuEntries = new List<string>();
        int selectedEntry = 0;

        protected IList<string> MenuEntries { get { return menuEntries; } }


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input.MenuUp)
            {
                selectedEntry--;

                // Moving up from the first entry wraps to the last one.
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.MenuDown)
            {
                selectedEntry++;

                // Moving down from the last entry wraps back to the first one.
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            // Select wins over cancel when both arrive in the same frame, because of the else.
            if (input.MenuSelect)
            {
                OnSelectEntry(selectedEntry);
            }
            else if (input.MenuCancel)
            {
                OnCancel();
            }
        }

        protected abstract void OnSelectEntry(int entryIndex);

        protected abstract void OnCancel();

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // make sure our entries are in the right place before we draw them
            Vector2 position = new Vector2(100, 80);
            // Squaring eases the slide. At a TransitionPosition of 0.5 the offset is 0.25, so
            // entries sit 64 pixels left while transitioning on and 128 pixels right otherwise.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            ScreenManager.SpriteBatch.Begin();

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                Color color;
                float scale;

                // Pulsate the size of the selected menu entry.
                if (isSelected)
                {
                    double time = gameTime.TotalGameTime.TotalSeconds;

                    // Sin + 1 lies in 0..2, so the final scale swings between 1 and 1.1, about
                    // once every 1.05 seconds.
                    scale = (float)Math.Sin(time * 6) + 1;
                    color = Color.Yellow;

                    scale = 1 + (scale * 0.05f);
                }
                else
                {
                    color = Color.White;
                    scale = 1;
                }

                // Alpha follows TransitionAlpha so the whole menu fades with the screen
                // transition.
                color = new Color(color.R, color.G, color.B, TransitionAlpha);

                // Draw text, centered on the middle of each line.
                Vector2 origin = new Vector2(0, ScreenManager.Font.LineSpacing / 2);

                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, menuEntries[i], position,
                                                     color, 0, origin, scale, SpriteEffects.None, 0);

                position.Y += ScreenManager.Font.LineSpacing;
            }

            ScreenManager.SpriteBatch.End();

            // Runs after End so render state changed by SpriteBatch does not carry into later
            // drawing.
            GraphicsEngine.RestoreRenderState();
        }
    }
}
