using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Meep_2;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Meep_2.Tests
{
    /// <summary>
    /// Runs the one Game1 of the test process on a thread of its own and plays a test's steps
    /// inside its updates. A step yields null to wait one update, a number to wait that many,
    /// or a nested sequence to run it first.
    /// </summary>
    public static class GameHost
    {
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "meep-tests-" + Environment.ProcessId);
        static Thread thread;
        static IEnumerable pending;
        static readonly Stack<IEnumerator> script = new Stack<IEnumerator>();
        static int wait;
        static Exception failure;
        static readonly ManualResetEventSlim done = new ManualResetEventSlim();
        static readonly ManualResetEventSlim started = new ManualResetEventSlim();

        class Driver : GameComponent
        {
            public Driver(Game game) : base(game) { }
            public override void Update(GameTime gameTime) { Step(); }
        }

        public static void Run(IEnumerable steps, int seconds = 90)
        {
            if (thread == null)
            {
                EasyStorage.SharedSaveDevice.RootFolder = SaveFolder;
                thread = new Thread(() =>
                {
                    try
                    {
                        using (Game1 game = new Game1())
                        {
                            game.Components.Add(new Driver(game));
                            started.Set();
                            game.Run();
                        }
                    }
                    catch (Exception e) { failure = e; }
                    done.Set();
                });
                thread.Start();
                started.Wait();
            }
            done.Reset();
            failure = null;
            pending = steps;
            Assert(done.Wait(seconds * 1000), "the steps did not finish in time");
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }

        static void Step()
        {
            if (pending != null) { script.Clear(); script.Push(pending.GetEnumerator()); pending = null; wait = 0; }
            if (wait > 0) { wait--; return; }
            while (script.Count > 0)
            {
                try
                {
                    IEnumerator top = script.Peek();
                    if (!top.MoveNext()) { script.Pop(); if (script.Count == 0) done.Set(); continue; }
                    if (top.Current is IEnumerable nested) { script.Push(nested.GetEnumerator()); continue; }
                    if (top.Current is int frames) wait = frames - 1;
                    return;
                }
                catch (Exception e)
                {
                    failure = e;
                    script.Clear();
                    done.Set();
                }
            }
        }

        /// <summary>
        /// Starts a test from the main menu with an empty save folder, the device chosen and the
        /// times loaded, in trial mode or not.
        /// </summary>
        public static void Fresh(bool trial)
        {
            Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = trial;
            if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
            Game1.sharedSaveDevice = new EasyStorage.SharedSaveDevice();
            Assets.saveDevice = Game1.sharedSaveDevice;
            Game1.sharedSaveDevice.PromptForDevice();
            Assets.LoadTimes();
            GameProperties.GameState = GameProperties.GameStates.Menu;
            MenuObject.MenuState = MenuObject.MenuStates.Menu;
            MenuObject.TransitionState = MenuObject.TransitionStates.None;
            Assets.BlackAlpha = 0;
            Assets.FejdaUt = false;
        }

        public static void Assert(bool condition, string what)
        {
            if (!condition) throw new Xunit.Sdk.XunitException(what);
        }

        /// <summary>Waits until the condition holds, for at most the given number of updates.</summary>
        public static IEnumerable Until(Func<bool> condition, string what, int frames = 1200)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert(i < frames, "timed out waiting for " + what);
                yield return null;
            }
        }

        // SDL, the library MonoGame has loaded, takes the keys and the virtual pads' buttons.
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] sdlEvent);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        static int SdlKey(Keys key)
        {
            switch (key)
            {
                case Keys.Right: return 0x4000004F;
                case Keys.Left: return 0x40000050;
                case Keys.Down: return 0x40000051;
                case Keys.Up: return 0x40000052;
                case Keys.LeftControl: return 0x400000E0;
                default: return char.ToLowerInvariant((char)key);
            }
        }

        /// <summary>Pushes a key down or up; the game sees it from its next update.</summary>
        public static void Key(Keys key, bool down)
        {
            byte[] e = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(e, 0);
            e[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(SdlKey(key)).CopyTo(e, 20);
            SDL_PushEvent(e);
        }

        /// <summary>
        /// Presses a key until the game has seen it, holds it for the given number of updates
        /// more, then lets it go.
        /// </summary>
        public static IEnumerable Tap(Keys key, int heldFor = 0)
        {
            Key(key, true);
            yield return Until(() => Keyboard.GetState().IsKeyDown(key), key + " down", 60);
            if (heldFor > 0) yield return heldFor;
            Key(key, false);
            yield return Until(() => Keyboard.GetState().IsKeyUp(key), key + " up", 60);
        }

        /// <summary>Pushes a button of player's pad, the SDL virtual pad at that index, down or up.</summary>
        public static void Button(PlayerIndex player, Buttons button, bool down)
        {
            int sdlButton = Array.IndexOf(new[] { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
                Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown }, button);
            SDL_JoystickSetVirtualButton(SDL_JoystickOpen((int)player), sdlButton, (byte)(down ? 1 : 0));
        }

        /// <summary>Presses a button of player's pad until the game has seen it, then lets it go.</summary>
        public static IEnumerable Pad(PlayerIndex player, Buttons button)
        {
            Button(player, button, true);
            yield return Until(() => GamePad.GetState(player).IsButtonDown(button), button + " down", 60);
            Button(player, button, false);
            yield return Until(() => GamePad.GetState(player).IsButtonUp(button), button + " up", 60);
        }
    }
}
