using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PRIRATIX;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// One game for the whole test run (the game keeps its state in statics): MainGame is built
    /// and run frame by frame as the program runs it, under the display in DISPLAY, and its
    /// first frame loads everything up to the start menu. Pad One is an SDL virtual game
    /// controller whose buttons the tests press, read by the game through MonoGame's GamePad.
    /// </summary>
    public unsafe class GameFixture : IDisposable
    {
        public readonly MainGame Game;
        public readonly GameScreen FirstScreen;
        readonly object platform;
        readonly MethodInfo pumpEvents;
        readonly PropertyInfo isActive;
        readonly FieldInfo accumulatedTime;
        readonly IntPtr sdl;
        readonly int padInstance;

        public GameFixture()
        {
            Game = new MainGame();
            platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            isActive = platform.GetType().BaseType.GetProperty("IsActive");
            accumulatedTime = typeof(Microsoft.Xna.Framework.Game).GetField("_accumulatedElapsedTime", BindingFlags.NonPublic | BindingFlags.Instance);

            string rid = "linux-" + RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
            sdl = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "runtimes", rid, "native", "libSDL2-2.0.so.0"));
            padInstance = AttachPad();
            Frame();
            FirstScreen = Top;
        }

        /// <summary>
        /// Runs one frame of the game as its run loop does: SDL's events, then Update and Draw.
        /// The window counts as focused, as it is for a player. A frame is always two fixed updates
        /// of 1/60 s and a draw, as MonoGame runs the game when a draw takes 1/30 s (about what it
        /// takes under Xvfb): its clock restarts owing two steps, so how busy the machine is does
        /// not change how far the game moves in a frame.
        /// </summary>
        public void Frame()
        {
            pumpEvents.Invoke(platform, null);
            isActive.SetValue(platform, true);
            Game.ResetElapsedTime();
            accumulatedTime.SetValue(Game, Game.TargetElapsedTime * 2);
            Game.RunOneFrame();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        public GameScreen Top
        {
            get { return MainGame.MainGameScreen; }
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after the given number of frames.
        /// </summary>
        public void Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Frame();
            Assert.True(condition(), "not reached within " + maxFrames + " frames");
        }

        /// <summary>
        /// Presses a button of pad One for a couple of frames, then lets go.
        /// </summary>
        public void Press(Buttons button)
        {
            Hold(button, true);
            Frames(2);
            Hold(button, false);
            Frames(2);
        }

        public void Hold(Buttons button, bool down)
        {
            IntPtr joystick = ((delegate* unmanaged<int, IntPtr>)Sdl("SDL_JoystickFromInstanceID"))(padInstance);
            switch (button)
            {
                case Buttons.LeftTrigger: SetAxis(joystick, 4, down ? 32767 : -32768); return;
                case Buttons.RightTrigger: SetAxis(joystick, 5, down ? 32767 : -32768); return;
            }
            ((delegate* unmanaged<IntPtr, int, byte, int>)Sdl("SDL_JoystickSetVirtualButton"))(joystick, Array.IndexOf(ControllerButtons, button), (byte)(down ? 1 : 0));
        }

        /// <summary>
        /// Tilts the left stick (x right, y up, each -1..1).
        /// </summary>
        public void LeftStick(float x, float y)
        {
            IntPtr joystick = ((delegate* unmanaged<int, IntPtr>)Sdl("SDL_JoystickFromInstanceID"))(padInstance);
            SetAxis(joystick, 0, (int)(x * 32767));
            SetAxis(joystick, 1, (int)(-y * 32767));
        }

        /// <summary>
        /// Tilts the right stick (x right, y up, each -1..1).
        /// </summary>
        public void RightStick(float x, float y)
        {
            IntPtr joystick = ((delegate* unmanaged<int, IntPtr>)Sdl("SDL_JoystickFromInstanceID"))(padInstance);
            SetAxis(joystick, 2, (int)(x * 32767));
            SetAxis(joystick, 3, (int)(-y * 32767));
        }

        /// <summary>
        /// Sets the marketplace stand-in to paid (false) or back to the trial; only tests do this.
        /// </summary>
        public static void SetTrial(bool trial)
        {
            typeof(Microsoft.Xna.Framework.GamerServices.Guide).GetField("isTrialMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, trial);
        }

        void SetAxis(IntPtr joystick, int axis, int value)
        {
            ((delegate* unmanaged<IntPtr, int, short, int>)Sdl("SDL_JoystickSetVirtualAxis"))(joystick, axis, (short)value);
        }

        // SDL's game-controller buttons in their order; a virtual controller maps button i to the i-th.
        static readonly Buttons[] ControllerButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort Version, Type, NAxes, NButtons, NHats, VendorId, ProductId, Padding;
            public uint ButtonMask, AxisMask;
            public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
        }

        IntPtr Sdl(string name)
        {
            return NativeLibrary.GetExport(sdl, name);
        }

        int AttachPad()
        {
            VirtualJoystickDesc desc = new VirtualJoystickDesc { Version = 1, Type = 1, NAxes = 6, NButtons = 15 };
            desc.Name = Marshal.StringToHGlobalAnsi("Test pad");
            int index = ((delegate* unmanaged<VirtualJoystickDesc*, int>)Sdl("SDL_JoystickAttachVirtualEx"))(&desc);
            Assert.True(index >= 0, "SDL virtual controller not attached");
            int instance = ((delegate* unmanaged<int, int>)Sdl("SDL_JoystickGetDeviceInstanceID"))(index);
            pumpEvents.Invoke(platform, null);
            IntPtr joystick = ((delegate* unmanaged<int, IntPtr>)Sdl("SDL_JoystickOpen"))(index);
            SetAxis(joystick, 4, -32768);
            SetAxis(joystick, 5, -32768);
            return instance;
        }

        public void Dispose()
        {
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
