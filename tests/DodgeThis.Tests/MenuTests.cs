/*
 * Drives the menus by handing key or pad input to a screen with the fixture's Press, which gives
 * one frame of input followed by 40 plain frames. Each test then checks which screen is on top,
 * what Options saved to disk and what the graphics engine took. Every test first replaces the
 * screen stack with Reset and runs frames so the new screens finish opening. Saved options and the
 * display mode are shared by the whole game, so the display test puts the defaults back at its
 * end.
 */
using System.Collections.Generic;
using System.Linq;
using BallsEngine.GameObjects2D;
using BallsEngine.Graphics;
using DodgeThis;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DodgeThis.Tests
{
    [Collection("game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void MainMenuEntriesOpenTheirScreensAndTheHighlightWraps()
        {
            // FirstScreens was taken when the fixture built the game, before any test changed the
            // stack.
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, game.FirstScreens);
            game.Reset(new BackgroundScreen(), new MainMenuScreen());
            game.Run(40);
            MainMenuScreen menu = game.Top<MainMenuScreen>();

            // Five downs from Play Game wrap round to Options.
            for (int i = 0; i < 5; i++)
                game.Press(menu, GameFixture.Keys(Keys.Down));
            game.Press(menu, GameFixture.Keys(Keys.Enter));
            Assert.IsType<OptionsMenuScreen>(game.Screens.GetScreens().Last());

            game.Reset(new BackgroundScreen(), menu = new MainMenuScreen());
            game.Run(40);
            // Pad two's d-pad moves the highlight just as the keys do. From Play Game, two ups
            // pass Exit and reach Instructions, and pad one's A selects it.
            game.Press(menu, GameFixture.Pad(PlayerIndex.Two, Buttons.DPadUp));
            game.Press(menu, GameFixture.Pad(PlayerIndex.Two, Buttons.DPadUp));
            game.Press(menu, GameFixture.Pad(PlayerIndex.One, Buttons.A));
            Assert.IsType<InstructionsMenuScreen>(game.Screens.GetScreens().Last());

            // Up from Play Game wraps to Exit, which quits.
            game.Reset(new BackgroundScreen(), menu = new MainMenuScreen());
            game.Run(40);
            game.Press(menu, GameFixture.Keys(Keys.Up));
            game.Press(menu, GameFixture.Keys(Keys.Enter));
            // The exit flag is read and then cleared, so the shared game keeps running for the
            // tests after this one.
            Assert.True(GameFixture.Get<bool>(game.Game, "_shouldExit"));
            GameFixture.Set(game.Game, "_shouldExit", false);
        }

        [Fact]
        public void OptionsMenuSavesWhatTheNextMatchUses()
        {
            // Saving five players a team gives the menu a known value to start from.
            GameFixture.SaveOptions(o => o.NumberOfPlayers = 5);
            OptionsMenuScreen menu = new OptionsMenuScreen();
            game.Reset(menu);
            game.Run(40);

            // Players a team wraps from 5 to 1; two downs reach the match length, 3 becomes 4.
            game.Press(menu, GameFixture.Keys(Keys.Enter));
            game.Press(menu, GameFixture.Keys(Keys.Down));
            game.Press(menu, GameFixture.Keys(Keys.Down));
            game.Press(menu, GameFixture.Keys(Keys.Enter));
            game.Press(menu, GameFixture.Keys(Keys.Down));
            game.Press(menu, GameFixture.Keys(Keys.Enter));
            // Escape leaves the menu, which saves the options. With the options menu as the only
            // screen, the stack is left empty.
            game.Press(menu, GameFixture.Keys(Keys.Escape));

            // A fresh Options loaded from disk sees only what the menu saved.
            Options saved = new Options();
            saved.Load();
            Assert.Equal(1, saved.NumberOfPlayers);
            Assert.Equal(4, saved.MatchLength);
            // The venue was not touched, so it keeps its default.
            Assert.Equal("school", saved.Venue);
            Assert.Empty(game.Screens.GetScreens());

            // A new match reads the saved options as it is built: one player a team, a four-minute
            // clock and the school court.
            GameplayState match = new GameplayState();
            Assert.Single(GameFixture.Get<System.Collections.Generic.List<Player>>(match, "teamRed"));
            Assert.Equal(new System.TimeSpan(0, 4, 0), GameFixture.Get<System.TimeSpan>(match, "matchLength"));
            Assert.Equal("schoolcourt", GameFixture.Get<Arena>(match, "arena").CourtName);
        }

        [Fact]
        public void DisplayOptionsReachTheGraphicsDevice()
        {
            // The defaults are saved first so the resolution cycle starts from a known value.
            GameFixture.SaveOptions(o => { });
            DisplayOptionsScreen screen = new DisplayOptionsScreen();
            game.Reset(screen);
            game.Run(10);

            game.Press(screen, GameFixture.Keys(Keys.Enter));
            game.Press(screen, GameFixture.Keys(Keys.Down));
            game.Press(screen, GameFixture.Keys(Keys.Down));
            game.Press(screen, GameFixture.Keys(Keys.Enter));

            // The chosen resolution has to reach both the graphics engine and the saved options.
            Assert.Equal(1024, GraphicsEngine.Width);
            Assert.Equal(768, GraphicsEngine.Height);
            Options saved = new Options();
            saved.Load();
            Assert.Equal(Resolution.res1024x768, saved.Resolution);

            // Past the last resolution the cycle wraps to the first.
            game.Reset(screen = new DisplayOptionsScreen());
            game.Press(screen, GameFixture.Keys(Keys.Enter));
            game.Press(screen, GameFixture.Keys(Keys.Enter));
            game.Press(screen, GameFixture.Keys(Keys.Escape));
            Assert.Equal(640, GraphicsEngine.Width);
            // Defaults are saved and applied to the device again, so later tests run at the
            // default display size.
            GameFixture.SaveOptions(o => { });
            new Options().ApplyDisplay(GraphicsEngine.DeviceManager);
        }

        /// <summary>
        /// Reads the sprite's states table and returns the name of the current state's current
        /// frame, which is the picture on screen.
        /// </summary>
        static string Picture(HowMenuScreen screen)
        {
            Sprite sprite = GameFixture.Get<Sprite>(screen, "controlScheme");
            return GameFixture.Get<Dictionary<string, Animation>>(sprite, "states")[sprite.CurrentState].CurrentFrame.Name;
        }

        [Fact]
        public void InstructionsShowTheirPicturesAndBackReturns()
        {
            InstructionsMenuScreen menu = new InstructionsMenuScreen();
            game.Reset(menu);
            game.Run(40);

            game.Press(menu, GameFixture.Keys(Keys.Enter));
            ControlsMenuScreen controls = Assert.IsType<ControlsMenuScreen>(game.Screens.GetScreens().Last());
            Assert.Equal("Controls", Picture(controls));
            // Enter on the controls screen and Escape on the how-to screen both leave the
            // instructions menu back on top.
            game.Press(controls, GameFixture.Keys(Keys.Enter));
            Assert.Same(menu, game.Screens.GetScreens().Last());

            game.Press(menu, GameFixture.Keys(Keys.Down));
            game.Press(menu, GameFixture.Keys(Keys.Enter));
            HowMenuScreen how = Assert.IsType<HowMenuScreen>(game.Screens.GetScreens().Last());
            Assert.Equal("How", Picture(how));
            game.Press(how, GameFixture.Keys(Keys.Escape));
            Assert.Same(menu, game.Screens.GetScreens().Last());
        }
    }
}
