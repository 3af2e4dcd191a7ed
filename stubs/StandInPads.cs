// Stand-in for the two Xbox-style pads the game is played with, which these machines lack.
// Two SDL virtual game controllers, attached once the game's SDL is up, that MonoGame's GamePad
// reads as PlayerIndex.One and PlayerIndex.Two. Each control follows one key of the game window,
// or is set from code with Set. The motor speeds GamePad.SetVibration sends are kept in rumble.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TorroRel
{
    public class StandInPads : GameComponent
    {
        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor, product, padding;
            public uint buttonMask, axisMask;
            public IntPtr name, userdata, update, setPlayerIndex, rumble, rumbleTriggers, setLED, sendEffect;
        }

        delegate int RumbleCallback(IntPtr userdata, ushort low, ushort high);

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);
        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport("libSDL2-2.0.so.0")]
        static extern void SDL_JoystickUpdate();

        // SDL's standard controller order of the 15 buttons; the 6 axes are left x, left y,
        // right x, right y, left trigger, right trigger.
        static readonly Buttons[] sdlButtons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        // The controls the games read, and one key for each on either pad.
        public static readonly Buttons[] controls = { Buttons.A, Buttons.B, Buttons.Back, Buttons.Start, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.LeftTrigger, Buttons.RightTrigger, Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown, Buttons.LeftThumbstickLeft,
            Buttons.LeftThumbstickRight, Buttons.RightThumbstickUp, Buttons.RightThumbstickDown, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight };
        public static readonly Keys[][] keys = {
            new[] { Keys.Space, Keys.X, Keys.Tab, Keys.Enter, Keys.Q, Keys.E, Keys.D1, Keys.D3, Keys.W, Keys.S, Keys.A, Keys.D, Keys.T, Keys.G, Keys.F, Keys.H },
            new[] { Keys.M, Keys.N, Keys.Back, Keys.P, Keys.U, Keys.O, Keys.D7, Keys.D9, Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.I, Keys.K, Keys.J, Keys.L },
        };

        // The pads stay attached across Games, so they are made once per process.
        static IntPtr[] pads;
        static readonly RumbleCallback onRumble = (userdata, low, high) => { rumble[(int)userdata] = new Vector2(low, high) / 65535f; return 0; };
        public static readonly Vector2[] rumble = new Vector2[2];

        readonly bool followKeyboard;
        readonly HashSet<Buttons>[] held = { new HashSet<Buttons>(), new HashSet<Buttons>() };

        public StandInPads(Game game, bool followKeyboard)
            : base(game)
        {
            this.followKeyboard = followKeyboard;
        }

        public override void Initialize()
        {
            if (pads == null)
            {
                pads = new IntPtr[2];
                for (int p = 0; p < 2; p++)
                {
                    VirtualJoystickDesc desc = new VirtualJoystickDesc { version = 1, type = 1, naxes = 6, nbuttons = 15, vendor = 0x045E, product = 0x028E,
                        buttonMask = 0x7FFF, axisMask = 0x3F, name = Marshal.StringToHGlobalAnsi("Stand-in pad " + (p + 1)), userdata = (IntPtr)p,
                        rumble = Marshal.GetFunctionPointerForDelegate(onRumble) };
                    int index = SDL_JoystickAttachVirtualEx(ref desc);
                    if (index < 0)
                        throw new InvalidOperationException("SDL could not attach a virtual pad");
                    pads[p] = SDL_JoystickOpen(index);
                }
            }
            // Every control starts released, whatever an earlier Game left pressed.
            for (int p = 0; p < 2; p++)
                foreach (Buttons control in controls)
                    Set((PlayerIndex)p, control, false);
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (followKeyboard)
            {
                KeyboardState keyboard = Keyboard.GetState();
                for (int p = 0; p < 2; p++)
                    for (int c = 0; c < controls.Length; c++)
                        if (keyboard.IsKeyDown(keys[p][c]) != held[p].Contains(controls[c]))
                            Set((PlayerIndex)p, controls[c], keyboard.IsKeyDown(keys[p][c]));
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Presses or releases one control; a trigger goes fully in or out, a stick direction
        /// pushes its axis fully that way unless the opposite direction is held too. The game
        /// reads the change from its next Update on.
        /// </summary>
        public void Set(PlayerIndex player, Buttons control, bool down)
        {
            int p = (int)player;
            if (down)
                held[p].Add(control);
            else
                held[p].Remove(control);
            switch (control)
            {
                case Buttons.LeftThumbstickLeft: case Buttons.LeftThumbstickRight:
                    SDL_JoystickSetVirtualAxis(pads[p], 0, axis(p, Buttons.LeftThumbstickRight, Buttons.LeftThumbstickLeft));
                    break;
                case Buttons.LeftThumbstickUp: case Buttons.LeftThumbstickDown:
                    SDL_JoystickSetVirtualAxis(pads[p], 1, axis(p, Buttons.LeftThumbstickDown, Buttons.LeftThumbstickUp));
                    break;
                case Buttons.RightThumbstickLeft: case Buttons.RightThumbstickRight:
                    SDL_JoystickSetVirtualAxis(pads[p], 2, axis(p, Buttons.RightThumbstickRight, Buttons.RightThumbstickLeft));
                    break;
                case Buttons.RightThumbstickUp: case Buttons.RightThumbstickDown:
                    SDL_JoystickSetVirtualAxis(pads[p], 3, axis(p, Buttons.RightThumbstickDown, Buttons.RightThumbstickUp));
                    break;
                case Buttons.LeftTrigger:
                    SDL_JoystickSetVirtualAxis(pads[p], 4, down ? short.MaxValue : short.MinValue);
                    break;
                case Buttons.RightTrigger:
                    SDL_JoystickSetVirtualAxis(pads[p], 5, down ? short.MaxValue : short.MinValue);
                    break;
                default:
                    SDL_JoystickSetVirtualButton(pads[p], Array.IndexOf(sdlButtons, control), (byte)(down ? 1 : 0));
                    break;
            }
            // Applied at once, so that an Update that comes before SDL's next event pump sees it.
            SDL_JoystickUpdate();
        }

        // SDL's y axes point down, so "down" is the positive end of a stick's y axis.
        short axis(int p, Buttons positive, Buttons negative)
        {
            if (held[p].Contains(positive) == held[p].Contains(negative))
                return 0;
            return held[p].Contains(positive) ? short.MaxValue : short.MinValue;
        }
    }
}
