/*
 * Shows one still picture on a menu screen whose only entry is Back. The constructor wraps the
 * named picture in a one-frame animation and sets it as the sprite's idle state. Update re-centres
 * the sprite on the screen before updating it. Draw darkens what lies behind, renders the picture
 * and then lets the base menu draw its entries on top.
 */
using BallsEngine.GameObjects2D;
using BallsEngine.Graphics;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    class HowMenuScreen : MenuScreen
    {
        Sprite controlScheme;
        
        public HowMenuScreen() : this("How")
        {
        }

        /// <summary>
        /// Protected so a derived screen can show a different picture with the same Back behaviour,
        /// while the public constructor passes "How".
        /// </summary>
        protected HowMenuScreen(string picture)
        {
            
            MenuEntries.Add("Back");
            AnimationFrame howFrame = new AnimationFrame(picture, 100);
            
            Animation theImage = new Animation();
            
            theImage.AddFrame(howFrame);
            
            controlScheme = new Sprite();
            controlScheme.AddState("idle", theImage);
            controlScheme.SetState("idle");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {


            // The centre is read from GraphicsEngine on every update, so the picture follows any
            // change in screen size.
            controlScheme.CenterPoint = new Vector2(GraphicsEngine.Width / 2, GraphicsEngine.Height / 2);
            controlScheme.Update(gameTime);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(180);

            GraphicsEngine.Screen.Begin();
            controlScheme.Render2D(gameTime);
            GraphicsEngine.Screen.End();
            base.Draw(gameTime);
        }

       

        protected override void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                // Back is the only entry, so index 0 closes the screen the same way cancelling
                // does.
                case 0:
                    OnCancel();
                    break;
            }
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }
    }
}
