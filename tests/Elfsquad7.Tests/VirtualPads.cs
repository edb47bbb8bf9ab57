using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Elfsquad7.Tests
{
    // Game pads for machines that have none: SDL's virtual game controllers, attached in the SDL that MonoGame
    // loaded, which MonoGame then reports as connected GamePads (the first attached is PlayerIndex.One, and so on)
    public static class VirtualPads
    {
        // SDL_GameControllerButton numbering
        public const int A = 0;
        public const int B = 1;
        public const int X = 2;
        public const int Back = 4;
        public const int Start = 6;
        public const int DPadUp = 11;
        public const int DPadDown = 12;
        public const int DPadLeft = 13;
        public const int DPadRight = 14;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int AttachVirtualFn(int type, int naxes, int nbuttons, int nhats);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate IntPtr JoystickOpenFn(int deviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int SetVirtualButtonFn(IntPtr joystick, int button, byte value);

        /// <summary>
        /// Open joystick handles in attach order, so pad n is s_pads[n - 1]. Being static, they
        /// outlive each test.
        /// </summary>
        static readonly List<IntPtr> s_pads = new List<IntPtr>();

        // Attaches pads (SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6 axes, 15 buttons) until count are attached; they stay
        // for the whole run. The game picks them up while it pumps events.
        public static void Attach(GameFixture game, int count)
        {
            game.Do(() =>
            {
                // Counting up to count rather than adding count means a repeated call adds nothing
                // once enough pads exist.
                while (s_pads.Count < count)
                {
                    int intIndex = Sdl.Function<AttachVirtualFn>("SDL_JoystickAttachVirtual")(1, 6, 15, 0);
                    IntPtr joystick = Sdl.Function<JoystickOpenFn>("SDL_JoystickOpen")(intIndex);
                    if (intIndex < 0 || joystick == IntPtr.Zero)
                    {
                        throw new InvalidOperationException("SDL could not attach a virtual pad");
                    }
                    s_pads.Add(joystick);
                }
            });
            // A few frames let the game pump events and register the new pads before any input is
            // sent.
            game.Frames(3);
        }

        // Holds a button of pad n (1 to 4) down or lets it go
        public static void Hold(GameFixture game, int pad, int button, bool bDown)
        {
            // A pad number above the attached count throws ArgumentOutOfRangeException.
            game.Do(() => Sdl.Function<SetVirtualButtonFn>("SDL_JoystickSetVirtualButton")(s_pads[pad - 1], button, (byte)(bDown ? 1 : 0)));
        }

        // A button press as a player makes it: down for a couple of frames, then up
        public static void Press(GameFixture game, int pad, int button)
        {
            Hold(game, pad, button, true);
            game.Frames(2);
            Hold(game, pad, button, false);
            // Staying up two frames lets a following press register as a fresh press.
            game.Frames(2);
        }
    }
}
