// The start: does Unity's part (boot, frames, typed commands) and nothing of the game itself.
using System;
using System.Globalization;
using UnityEngine;

namespace Play
{
    public static class Program
    {
        /// <summary>
        /// The length of one simulated frame, a sixtieth of a second, handed to every EngineHost
        /// call that advances time.
        /// </summary>
        const float FrameTime = 1f / 60f;

        public static int Main(string[] args)
        {
            EngineHost.Boot();
            string line;
            // Commands come one per line until standard input ends, which exits with 0 just as
            // quit does.
            while ((line = Console.ReadLine()) != null)
            {
                // Splits into the command word and the rest. Blank lines give no parts and are
                // skipped. The rest is trimmed again so extra spaces don't reach the parsers.
                var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                var argument = parts.Length > 1 ? parts[1].Trim() : "";
                switch (parts[0])
                {
                    case "wait":
                        // Invariant culture, so 0.5 parses the same under any machine locale.
                        EngineHost.Run(float.Parse(argument, CultureInfo.InvariantCulture), FrameTime);
                        break;
                    case "key":
                        // Matching ignores case, so key space gives KeyCode.Space.
                        EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true), FrameTime);
                        break;
                    case "click":
                        if (!EngineHost.Click(argument)) Console.WriteLine("no active GameObject named " + argument + " that the click reaches");
                        // A frame is stepped whether or not the click reached anything.
                        EngineHost.Step(FrameTime);
                        break;
                    case "quit":
                        return 0;
                    default:
                        Console.WriteLine("commands: wait <seconds>, key <KeyCode>, click <GameObject name>, quit");
                        break;
                }
            }
            return 0;
        }
    }
}
