using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BallsEngine.Audio;
using DodgeThis;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DodgeThis.Tests
{
    /// <summary>
    /// One game for all tests, started as Program starts it (under Xvfb), with its options in a
    /// folder of its own. Tests drive its ScreenManager a frame at a time.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public static readonly TimeSpan Step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        internal readonly DodgeThisGame Game;
        internal readonly ScreenManager Screens;
        /// <summary>
        /// What the game showed when it started.
        /// </summary>
        internal readonly string[] FirstScreens;
        TimeSpan total;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("dodgethis-tests").FullName);
            Game = new DodgeThisGame();
            Game.RunOneFrame();
            Screens = Game.Components.OfType<ScreenManager>().Single();
            FirstScreens = Screens.GetScreens().Select(s => s.GetType().Name).ToArray();
        }

        public GameTime Frame()
        {
            total += Step;
            return new GameTime(total, Step);
        }

        /// <summary>
        /// Runs frames as the game loop does, with no key or button down.
        /// </summary>
        public void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
                Tick(Frame());
        }

        void Tick(GameTime time)
        {
            SoundEngine.Update();
            Screens.Update(time);
            Screens.Draw(time);
        }

        /// <summary>
        /// Runs frames with this input handed to the screen as the ScreenManager hands it.
        /// </summary>
        internal void Run(int frames, GameScreen screen, InputState input)
        {
            for (int i = 0; i < frames; i++)
            {
                GameTime time = Frame();
                Tick(time);
                screen.HandleInput(time, input);
            }
        }

        /// <summary>
        /// One frame's input to the screen, then the frames its transition takes.
        /// </summary>
        internal void Press(GameScreen screen, InputState input)
        {
            screen.HandleInput(Frame(), input);
            Run(40);
        }

        internal void Reset(params GameScreen[] screens)
        {
            foreach (GameScreen screen in Screens.GetScreens())
                Screens.RemoveScreen(screen);
            foreach (GameScreen screen in screens)
                Screens.AddScreen(screen);
        }

        internal T Top<T>() where T : GameScreen
        {
            return Screens.GetScreens().OfType<T>().LastOrDefault();
        }

        internal static void SaveOptions(Action<Options> change)
        {
            Options options = new Options();
            change(options);
            options.Save();
        }

        /// <summary>
        /// A match as Play Game opens it, run through its countdown and the two seconds in which
        /// nothing is judged.
        /// </summary>
        internal GameplayState StartMatch()
        {
            GameplayState match = new GameplayState();
            Reset(match);
            Run(400);
            return match;
        }

        /// <summary>
        /// A new key press, as InputState sees it.
        /// </summary>
        internal static InputState Keys(params Keys[] keys)
        {
            InputState input = new InputState();
            input.CurrentKeyboardState = new KeyboardState(keys);
            return input;
        }

        internal static InputState Pad(PlayerIndex pad, GamePadState state)
        {
            InputState input = new InputState();
            input.CurrentGamePadState[pad] = state;
            return input;
        }

        internal static InputState Pad(PlayerIndex pad, params Buttons[] buttons)
        {
            return Pad(pad, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
        }

        /// <summary>
        /// Puts a ball at position, moving at velocity.
        /// </summary>
        internal static void Launch(Dodgeball ball, Vector3 position, Vector3 velocity)
        {
            ball.MoveBall(position);
            ball.CollisionSphere.RigidBody.Velocity = velocity;
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)Field(owner, field).GetValue(owner);
        }

        public static void Set(object owner, string field, object value)
        {
            Field(owner, field).SetValue(owner, value);
        }

        static FieldInfo Field(object owner, string name)
        {
            for (Type type = owner.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field;
            }
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
