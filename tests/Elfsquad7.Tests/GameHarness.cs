using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using DraroNix;
using DraroNixSandbox;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elfsquad7.Tests
{
    // Every test shares the one real game of the run
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    // LWBaseGame as the program runs it, stopping at the top of each Update until the test lets it go on
    public class TestGame : LWBaseGame
    {
        readonly GameFixture m_fixture;

        public TestGame(GameFixture fixture)
        {
            m_fixture = fixture;
            // Without a fixed time step, each released turn is exactly one Update, with no
            // catch-up calls.
            IsFixedTimeStep = false;
            // The game must not sleep while its window is unfocused, or frames would stall the
            // test thread.
            InactiveSleepTime = TimeSpan.Zero;
            ((GraphicsDeviceManager)Services.GetService(typeof(IGraphicsDeviceManager))).SynchronizeWithVerticalRetrace = false;
        }

        protected override void Update(GameTime gameTime)
        {
            // The frame parks here before any game logic. Queued test actions therefore run
            // between two whole frames.
            m_fixture.WaitForTurn();
            base.Update(gameTime);

            // Software GL here takes ~150 ms to present a frame: draw one frame in eight
            if (m_fixture.FrameCount % 8 != 0)
            {
                SuppressDraw();
            }
        }
    }

    // Runs the game on its own thread; the test thread steps it a frame at a time and runs code
    // on the game thread between frames (anything that loads content must run there)
    public class GameFixture : IDisposable
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);

        readonly Thread m_thread;
        readonly SemaphoreSlim m_go = new SemaphoreSlim(0);
        readonly SemaphoreSlim m_stopped = new SemaphoreSlim(0);
        readonly ConcurrentQueue<Action> m_actions = new ConcurrentQueue<Action>();
        Exception m_gameError;
        Exception m_actionError;
        bool m_bClosing;

        public TestGame Game { get; private set; }
        public string StorageFolder { get; private set; }
        public int FrameCount { get; private set; }

        public GameFixture()
        {
            StorageFolder = Path.Combine(Path.GetTempPath(), "Elfsquad7Tests_" + Guid.NewGuid().ToString("N"));
            // This is set before the game thread starts, so it is in place when the game is
            // created.
            Environment.SetEnvironmentVariable("ELFSQUAD7_STORAGE", StorageFolder);

            m_thread = new Thread(() =>
            {
                try
                {
                    Game = new TestGame(this);
                    Game.Run();
                }
                catch (Exception e)
                {
                    m_gameError = e;
                }
                // This is released whether Run returns or throws, so Wait never hangs on a dead
                // game and reports its error instead.
                m_stopped.Release();
            });
            m_thread.Start();
            Wait();
        }

        /// <summary>
        /// This signals "parked". Each later m_go either runs one queued action and parks again,
        /// or, with the queue empty, lets this frame go on. Get enqueues before releasing, so its
        /// action is always the one dequeued.
        /// </summary>
        internal void WaitForTurn()
        {
            m_stopped.Release();
            while (true)
            {
                m_go.Wait();
                if (m_bClosing)
                {
                    // While closing, the frame still runs base.Update once after Exit. FrameCount
                    // is not increased.
                    Game.Exit();
                    return;
                }
                Action action;
                if (!m_actions.TryDequeue(out action))
                {
                    break;
                }
                // Action errors are kept for Get to rethrow on the test thread, and the game
                // thread keeps going.
                try { action(); } catch (Exception e) { m_actionError = e; }
                m_stopped.Release();
            }
            FrameCount++;
        }

        void Wait()
        {
            if (!m_stopped.Wait(Timeout))
            {
                throw new TimeoutException("the game did not come back");
            }
            if (m_gameError != null)
            {
                throw new Exception("the game stopped", m_gameError);
            }
        }

        // Lets the game run n frames
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                m_go.Release();
                Wait();
            }
        }

        // Runs frames until the condition (checked on the game thread) holds; false after maxFrames
        public bool WaitUntil(Func<bool> condition, int maxFrames)
        {
            // The condition is checked before each frame. That makes up to maxFrames frames and
            // maxFrames + 1 checks, and none are run if it already holds.
            for (int i = 0; i < maxFrames; i++)
            {
                if (Get(condition))
                {
                    return true;
                }
                Frames(1);
            }
            return Get(condition);
        }

        // Runs code on the game thread, between two frames
        public T Get<T>(Func<T> func)
        {
            T result = default(T);
            m_actions.Enqueue(() => { result = func(); });
            m_go.Release();
            Wait();
            if (m_actionError != null)
            {
                Exception e = m_actionError;
                m_actionError = null;
                throw new Exception("the action failed on the game thread", e);
            }
            return result;
        }

        public void Do(Action action)
        {
            Get(() => { action(); return true; });
        }

        public void KeyDown(Keys key) { Sdl.PushKey(Sdl.KEYDOWN, key); }
        public void KeyUp(Keys key) { Sdl.PushKey(Sdl.KEYUP, key); }

        // A key press as a player makes it: down for a couple of frames, then up
        public void PressKey(Keys key)
        {
            KeyDown(key);
            Frames(2);
            KeyUp(key);
            Frames(2);
        }

        public string ActiveWindow { get { return Get(() => LWUIManager.GetActiveWindowName()); } }

        public void Dispose()
        {
            m_bClosing = true;
            m_go.Release();
            // The join waits at most 10 seconds for the game to exit.
            m_thread.Join(TimeSpan.FromSeconds(10));
        }
    }

    // Key events pushed into the SDL that MonoGame loaded, as the window system would send them
    public static class Sdl
    {
        public const uint KEYDOWN = 0x300;
        public const uint KEYUP = 0x301;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int PushEventFn(byte[] sdlEvent);

        static IntPtr s_library;
        static PushEventFn s_pushEvent;
        static Dictionary<Keys, int> s_keyCodes;

        // The handle of the SDL library that MonoGame itself opened, so both talk to one SDL
        public static IntPtr Library
        {
            get
            {
                if (s_library == IntPtr.Zero)
                {
                    Type sdl = typeof(Game).Assembly.GetType("Sdl");
                    // Using the handle MonoGame already loaded means pushed events reach the queue
                    // MonoGame polls.
                    s_library = (IntPtr)sdl.GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                }
                return s_library;
            }
        }

        public static T Function<T>(string name) where T : Delegate
        {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(Library, name));
        }

        public static void PushKey(uint type, Keys key)
        {
            if (s_pushEvent == null)
            {
                s_pushEvent = Function<PushEventFn>("SDL_PushEvent");
                Type util = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Input.KeyboardUtil");
                Dictionary<int, Keys> map = (Dictionary<int, Keys>)util.GetField("_map", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                // Several SDL key codes can map to one Keys value, so the first is kept. A key not
                // in the map throws KeyNotFoundException at the lookup below.
                s_keyCodes = map.GroupBy(pair => pair.Value).ToDictionary(g => g.Key, g => g.First().Key);
            }

            // SDL_KeyboardEvent: type, timestamp, windowID, state, repeat, padding x2, keysym { scancode, sym, mod }
            byte[] sdlEvent = new byte[56];
            // In SDL2 the event is 56 bytes: type at 0, state at 12, and keysym at 16 with sym at
            // 20. Timestamp, window, scancode and mod stay 0.
            BitConverter.GetBytes(type).CopyTo(sdlEvent, 0);
            sdlEvent[12] = (byte)(type == KEYDOWN ? 1 : 0);
            BitConverter.GetBytes(s_keyCodes[key]).CopyTo(sdlEvent, 20);
            s_pushEvent(sdlEvent);
        }
    }
}
