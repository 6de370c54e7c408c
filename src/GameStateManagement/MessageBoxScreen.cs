#region Using Directives

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BallsEngine.Audio;

#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        Texture2D gradientTexture;

        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message)
        {
            // Two lines of usage help are always appended below the caller's message.
            this.message = message + "\n" + "A button, Space, Enter = ok" + "\n" + "B button, Esc = cancel";
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        
        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // The texture loads only on a full content load. It comes from the shared
            // ContentManager, so later message boxes reuse the same texture.
            if (loadAllContent)
            {
                gradientTexture = ScreenManager.Content.Load<Texture2D>("Content/gradient");
            }

        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(GameTime gameTime,
                                                 InputState input)
        {
            // Select is checked first, so if both inputs are set in one frame, only Accepted is
            // raised. Handlers run before the screen starts exiting, and the screen exits even
            // when nobody is subscribed.
            if (input.MenuSelect)
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new EventArgs());

                ExitScreen();
            }
            else if (input.MenuCancel)
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new EventArgs());

                ExitScreen();
            }


        }


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The backdrop fades with the transition to two thirds of its alpha. A fully shown box
            // (alpha 255) darkens the screen by 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize = ScreenManager.Font.MeasureString(message);
            // The text is centred in the viewport.
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background extends 32 pixels beyond the text on the left and right, and 16
            // pixels above and below.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            // The box and the text share the transition alpha, so they fade in and out together.
            Color color = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);

            ScreenManager.SpriteBatch.Begin();


            ScreenManager.SpriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, message, textPosition, color);
            ScreenManager.SpriteBatch.End();
        }


        #endregion
    }
}
