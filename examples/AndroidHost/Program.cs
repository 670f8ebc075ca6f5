// Plays the Android host for the app: starts MainActivity as Android would, drives frames at 30 per second and
// hands on touches, the Back key, keyboard answers and push messages read from standard input, one command a line.
using System;
using System.Diagnostics;
using System.Threading;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace AndroidHost
{
    public static class Program
    {
        /// <summary>
        /// Height in points, used to flip the y axis of every touch coordinate.
        /// </summary>
        const float ScreenHeight = 480f;
        /// <summary>
        /// 333333 ticks is 33.3 ms, one thirtieth of a second, the length of one frame.
        /// </summary>
        static readonly TimeSpan Frame = TimeSpan.FromTicks(333333);
        /// <summary>
        /// Incremented for each gesture, so every tap or drag gets a touch id not used before.
        /// </summary>
        static int touchId;
        /// <summary>
        /// Set once an open keyboard prompt has been announced, so its title prints only once;
        /// cleared when an answer is typed.
        /// </summary>
        static bool keyboardShown;

        public static int Main(string[] args)
        {
            string data = "appdata", device = null;
            // Arguments are read as option and value pairs; an unknown option is skipped along
            // with its value, and a lone trailing argument is ignored.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--device") device = args[i + 1];
            }

            Android.App.Host.Configure(data, device);
            Android.App.Host.Start(typeof(Zenvodor.CrazyDrivingLite.MonoDroid.GameMain).Assembly);
            Game game = Game.Instance;

            string line;
            while (!game.IsExited && (line = Console.ReadLine()) != null)
            {
                // Splits the line into the command word and the rest, which stays whole for type
                // and push text.
                string[] p = line.Trim().Split(new[] { ' ' }, 2);
                string rest = p.Length > 1 ? p[1] : "";
                float[] n = Numbers(rest);
                switch (p[0])
                {
                    case "": break;
                    case "wait": Frames(game, n.Length > 0 ? (int)n[0] : 1); break;
                    case "tap":
                        int id = ++touchId;
                        TouchPanel.AddTouch(id, TouchLocationState.Pressed, At(n[0], n[1]));
                        // With a third number the press is delivered first, and the touch is held
                        // for that many frames before the release.
                        if (n.Length > 2) { Touches(game); Frames(game, (int)n[2]); }   // held for N frames
                        TouchPanel.AddTouch(id, TouchLocationState.Released, At(n[0], n[1]));
                        Touches(game);
                        break;
                    case "drag":
                        int dragId = ++touchId, steps = n.Length > 4 ? (int)n[4] : 1;     // moved in N steps, one a frame
                        TouchPanel.AddTouch(dragId, TouchLocationState.Pressed, At(n[0], n[1]));
                        for (int s = 1; s <= steps; s++)
                            TouchPanel.AddTouch(dragId, TouchLocationState.Moved, At(n[0] + (n[2] - n[0]) * s / steps, n[1] + (n[3] - n[1]) * s / steps));
                        TouchPanel.AddTouch(dragId, TouchLocationState.Released, At(n[2], n[3]));
                        Touches(game);
                        break;
                    case "back": GamePad.PressBack(); Frames(game, 1); break;
                    case "type":
                        // Text is accepted only while a prompt is open, and answering re-arms the
                        // announcement for the next prompt.
                        if (Guide.IsKeyboardInputOpen) { Guide.AnswerKeyboardInput(rest); keyboardShown = false; Frames(game, 2); }
                        else Console.WriteLine("no keyboard prompt is open");
                        break;
                    case "push": Android.App.Host.Push(rest); Frames(game, 1); break;
                    case "screen":
                        Console.WriteLine("--- screen ---");
                        foreach (string s in CCDrawManager.LastFrame) Console.WriteLine(s);
                        Console.WriteLine("--- end ---");
                        break;
                    case "quit": Android.App.Host.Quit(); return 0;
                    default: Console.WriteLine("unknown command: " + line); break;
                }
                // Checked after every command, because any command may open a prompt.
                if (Guide.IsKeyboardInputOpen && !keyboardShown)
                {
                    keyboardShown = true;
                    Console.WriteLine("keyboard: " + Guide.KeyboardInputTitle);
                }
            }
            // When input ends first, the host is shut down here; when the game has already exited,
            // it is only reported.
            if (game.IsExited) Console.WriteLine("exited");
            else Android.App.Host.Quit();
            return 0;
        }

        static float[] Numbers(string s)
        {
            string[] parts = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float[] result = new float[parts.Length];
            // Invariant culture makes 1.5 parse the same on every system; a word that fails to
            // parse leaves 0.
            for (int i = 0; i < parts.Length; i++) float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result[i]);
            return result;
        }

        // Host input is in Cocos2D screen points (origin bottom left); the touch panel takes XNA pixels (origin top left).
        static Vector2 At(float x, float y) { return new Vector2(x, ScreenHeight - y); }

        /// <summary>
        /// Advances frames until the touch panel has handed on every queued touch, so a gesture is
        /// finished before the next command runs.
        /// </summary>
        static void Touches(Game game)
        {
            while (TouchPanel.HasPendingTouches && !game.IsExited) Frames(game, 1);
            // Runs one frame more after the queue has emptied, even when no touches were pending.
            Frames(game, 1);
        }

        static void Frames(Game game, int count)
        {
            var clock = Stopwatch.StartNew();
            for (int i = 0; i < count && !game.IsExited; i++)
            {
                game.Tick();
                // Each frame is due at a whole multiple of Frame after the start, so a slow tick
                // shortens the next sleep instead of adding drift; if tick 1 ends at 10 ms, it
                // sleeps 23.3 ms.
                TimeSpan due = TimeSpan.FromTicks(Frame.Ticks * (i + 1)) - clock.Elapsed;
                if (due > TimeSpan.Zero) Thread.Sleep(due);
            }
        }
    }
}
