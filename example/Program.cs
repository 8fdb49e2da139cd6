/*
 * Hosts the game from the console. It reads the --data and --policy-url options, registers scene
 * builders 0 and 1, loads scene 0 and runs the host for one second. It then turns each typed line
 * into a look, wait, click, press or release call on Host until quit or end of input.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine.PlayerLoop;

namespace Example
{
    /// <summary>
    /// Does Unity's part: registers the two scenes, loads the first one, then runs frames as the
    /// typed commands ask. What leaves the program is printed by the host as it happens.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: dotnet run --project example -- [--data DIR] [--policy-url URL]";
        private const string Help = "commands: look | click NAME | press NAME | release NAME | wait SECONDS | help | quit";

        public static int Main(string[] args)
        {
            // The default data folder is "TapSolder" under the user's local application data
            // folder.
            string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TapSolder");
            // The default policy is policy.html next to the program, loaded as a file URL.
            string policyUrl = "file://" + Path.Combine(AppContext.BaseDirectory, "policy.html");
            for (int i = 0; i < args.Length; i++)
            {
                // A flag given as the last argument has no value, so it falls through to the usage
                // error, as does any unknown argument.
                if (args[i] == "--data" && i + 1 < args.Length)
                    dataDir = Path.GetFullPath(args[++i]);
                else if (args[i] == "--policy-url" && i + 1 < args.Length)
                    policyUrl = args[++i];
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(dataDir);
            Host.PersistentDataPath = dataDir;
            // The lambda captures policyUrl, so scene 0 is built with the URL chosen at startup.
            Host.RegisterScene(0, () => PolicyScene.Build(policyUrl));
            Host.RegisterScene(1, GameScene.Build);
            Host.LoadFirstScene(0);
            Host.Run(1);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // With a count of 2, the first word is the command and the rest stays whole, so
                // "click Start Game" gives the argument "Start Game".
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                string arg = words.Length > 1 ? words[1].Trim() : "";
                switch (words[0])
                {
                    case "quit":
                        return 0;
                    case "help":
                        Console.WriteLine(Help);
                        break;
                    case "look":
                        Console.WriteLine(Host.Look().TrimEnd());
                        break;
                    case "wait":
                        // Invariant culture makes "1.5" parse on any system locale; negative
                        // numbers are rejected.
                        if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0)
                            Host.Run(seconds);
                        else
                            Console.WriteLine("wait needs a number of seconds, e.g. wait 2");
                        break;
                    case "click":
                    case "press":
                    case "release":
                        if (arg.Length == 0)
                            Console.WriteLine(words[0] + " needs an object name, e.g. " + words[0] + " StartGame");
                        else if (words[0] == "click" ? Host.Click(arg) : words[0] == "press" ? Host.Press(arg) : Host.Release(arg))
                            Host.Step();
                        break;
                    default:
                        Console.WriteLine("unknown command: " + words[0] + " (type help)");
                        break;
                }
            }
            // End of input exits with 0, the same as quit.
            return 0;
        }
    }
}
