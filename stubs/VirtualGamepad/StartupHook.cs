// Stands in for an Xbox 360 controller (player one), which this machine lacks.
// Loaded with DOTNET_STARTUP_HOOKS=<path>/VirtualGamepad.dll; the game's code is unchanged.
// Once MonoGame has loaded its SDL2 and initialised its game-controller subsystem, a background thread
// attaches an SDL virtual joystick of type game controller (15 buttons, 6 axes, no hats), so MonoGame
// gets SDL_CONTROLLERDEVICEADDED and GamePad.GetState(PlayerIndex.One) reports a connected pad.
// SDL calls the device's Update callback on MonoGame's thread while it pumps events; the callback
// copies the keyboard state (SDL_GetKeyboardState) into the pad. Keys only count while the game
// window has keyboard focus.
//
// Key map (keys are physical positions, US layout names):
//   Arrow keys        left stick (full tilt; two keys give a diagonal)
//   I / J / K / L     right stick up / left / down / right
//   W / A / S / D     D-pad up / left / down / right
//   Z                 A
//   X                 B
//   C                 X
//   V                 Y
//   Q / E             LB / RB (shoulders)
//   1 / 3             LT / RT (triggers, fully pressed)
//   F / G             left / right stick click
//   Enter             Start
//   Backspace, Esc    Back
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

public static unsafe class StartupHook
{
    // SDL_GameControllerButton values; with button_mask 0 SDL maps joystick button i to controller button i.
    private const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftStick = 7, RightStick = 8;
    private const int LeftShoulder = 9, RightShoulder = 10, DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;

    // Pairs of (button, SDL_Scancode).
    private static readonly int[] ButtonKeys =
    {
        A, 29, B, 27, X, 6, Y, 25,                       // Z X C V
        Back, 42, Back, 41, Start, 40,                   // Backspace, Escape, Return
        LeftStick, 9, RightStick, 10,                    // F G
        LeftShoulder, 20, RightShoulder, 8,              // Q E
        DPadUp, 26, DPadDown, 22, DPadLeft, 4, DPadRight, 7  // W S A D
    };

    // Per axis (leftx, lefty, rightx, righty): scancodes for the negative and positive direction (SDL's y points down).
    private static readonly int[] AxisKeys = { 80, 79, 82, 81, 13, 15, 12, 14 };  // Left Right Up Down, J L I K
    private const int LeftTriggerKey = 30, RightTriggerKey = 32;                   // 1 3

    private const uint InitGameController = 0x2000;
    private const int DescVersion = 1, TypeGameController = 1, RtldLazy = 1, RtldNoload = 4;

    [StructLayout(LayoutKind.Sequential)]
    private struct VirtualJoystickDesc
    {
        public ushort Version, Type, NAxes, NButtons, NHats, VendorId, ProductId, Padding;
        public uint ButtonMask, AxisMask;
        public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
    }

    [DllImport("libdl.so.2")]
    private static extern IntPtr dlopen(string file, int mode);

    private static delegate* unmanaged<uint, uint> s_WasInit;
    private static delegate* unmanaged<VirtualJoystickDesc*, int> s_AttachVirtualEx;
    private static delegate* unmanaged<int, int> s_GetDeviceInstanceId;
    private static delegate* unmanaged<int, IntPtr> s_FromInstanceId;
    private static delegate* unmanaged<IntPtr, int, short, int> s_SetAxis;
    private static delegate* unmanaged<IntPtr, int, byte, int> s_SetButton;
    private static byte* s_Keys;
    private static volatile int s_InstanceId = -1;

    public static void Initialize()
    {
        // MonoGame DesktopGL ships SDL2 in runtimes/<rid>/native (or beside the app once published for a RID).
        // Anything else (e.g. the dotnet CLI inheriting the variable) is left alone.
        string rid = "linux-" + RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
        string path = Path.Combine(AppContext.BaseDirectory, "runtimes", rid, "native", "libSDL2-2.0.so.0");
        if (!File.Exists(path))
        {
            path = Path.Combine(AppContext.BaseDirectory, "libSDL2-2.0.so.0");
        }
        if (File.Exists(path))
        {
            Thread thread = new Thread(Attach);
            thread.IsBackground = true;
            thread.Name = "VirtualGamepad";
            thread.Start(path);
        }
    }

    // Waits until MonoGame has loaded that SDL2 (RTLD_NOLOAD then yields its very instance) and finished SDL_Init, then attaches.
    private static void Attach(object path)
    {
        IntPtr sdl = IntPtr.Zero;
        while (s_WasInit == null || (s_WasInit(0) & InitGameController) == 0)
        {
            Thread.Sleep(10);
            if (sdl == IntPtr.Zero)
            {
                sdl = dlopen((string)path, RtldLazy | RtldNoload);
                if (sdl != IntPtr.Zero)
                {
                    s_WasInit = (delegate* unmanaged<uint, uint>)NativeLibrary.GetExport(sdl, "SDL_WasInit");
                }
            }
        }
        s_AttachVirtualEx = (delegate* unmanaged<VirtualJoystickDesc*, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx");
        s_GetDeviceInstanceId = (delegate* unmanaged<int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickGetDeviceInstanceID");
        s_FromInstanceId = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickFromInstanceID");
        s_SetAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
        s_SetButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
        s_Keys = ((delegate* unmanaged<int*, byte*>)NativeLibrary.GetExport(sdl, "SDL_GetKeyboardState"))(null);

        VirtualJoystickDesc desc = new VirtualJoystickDesc();
        desc.Version = DescVersion;
        desc.Type = TypeGameController;
        desc.NAxes = 6;
        desc.NButtons = 15;
        desc.Name = Marshal.StringToHGlobalAnsi("Keyboard Gamepad");
        desc.Update = (IntPtr)(delegate* unmanaged<IntPtr, void>)&Update;
        int index = s_AttachVirtualEx(&desc);
        if (index < 0)
        {
            string error = Marshal.PtrToStringAnsi(((delegate* unmanaged<IntPtr>)NativeLibrary.GetExport(sdl, "SDL_GetError"))());
            Console.Error.WriteLine("VirtualGamepad: SDL_JoystickAttachVirtualEx failed: " + error);
            return;
        }
        s_InstanceId = s_GetDeviceInstanceId(index);
    }

    // Called by SDL (joysticks locked) from SDL_JoystickUpdate for the opened device.
    [UnmanagedCallersOnly]
    private static void Update(IntPtr userData)
    {
        IntPtr joystick = s_InstanceId < 0 ? IntPtr.Zero : s_FromInstanceId(s_InstanceId);
        if (joystick == IntPtr.Zero)
        {
            return;
        }
        byte* pressed = stackalloc byte[15];  // zeroed
        for (int i = 0; i < ButtonKeys.Length; i += 2)
        {
            pressed[ButtonKeys[i]] |= s_Keys[ButtonKeys[i + 1]];
        }
        for (int i = 0; i < 15; i++)
        {
            s_SetButton(joystick, i, pressed[i]);
        }
        for (int stick = 0; stick < 4; stick += 2)
        {
            int x = s_Keys[AxisKeys[stick * 2 + 1]] - s_Keys[AxisKeys[stick * 2]];
            int y = s_Keys[AxisKeys[stick * 2 + 3]] - s_Keys[AxisKeys[stick * 2 + 2]];
            int tilt = x != 0 && y != 0 ? 23170 : 32767;  // a diagonal stays on the unit circle, as on a real stick
            s_SetAxis(joystick, stick, (short)(x * tilt));
            s_SetAxis(joystick, stick + 1, (short)(y * tilt));
        }
        s_SetAxis(joystick, 4, (short)(s_Keys[LeftTriggerKey] != 0 ? 32767 : -32768));
        s_SetAxis(joystick, 5, (short)(s_Keys[RightTriggerKey] != 0 ? 32767 : -32768));
    }
}
