// The host program that plays the phone: it starts the MainLauncher activity on the phone's main
// thread, shows the screen as text after start and after each command, and takes commands from
// standard input, one a line (see README): tap TEXT, set N VALUE, back, menu, wait S, recreate, quit.
// Each screen ends with a line holding only ">". End of input is quit.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Xamarin.Forms;
using ZalviRen.Phone;

namespace ZalviRen.Host
{
    public static class Program
    {
        public const string EndOfScreen = ">";

        public static int Main()
        {
            MainThread.Crashed += Crash;
            // The app's personal folder (Environment.SpecialFolder.Personal), as a phone has it.
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/Documents");
            MainThread.Start();
            Type launcher = Assembly.Load("ZalviRen.VLP.Droid").GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() => PhoneSystem.Launch(launcher));
            Show(null);

            string line;
            while (!PhoneSystem.Ended && (line = Console.ReadLine()) != null)
            {
                string error = null;
                if (line.Trim().StartsWith("wait", StringComparison.OrdinalIgnoreCase))
                    // Off the main thread, so background work and timers run meanwhile.
                    Run(() => { }, () => error = Wait(line.Trim().Substring(4).Trim()));
                else
                    Run(() => error = Execute(line.Trim()));
                Show(error);
            }
            if (!PhoneSystem.Ended)
            {
                Run(PhoneSystem.Quit);
                Show(null);
            }
            return 0;
        }

        /// <summary>Runs the work on the main thread, then lets what it started settle.</summary>
        private static void Run(Action work, Action meanwhile = null)
        {
            try
            {
                MainThread.Invoke(work);
                meanwhile?.Invoke();
            }
            catch (Exception e)
            {
                Crash(e);
            }
            MainThread.WaitIdle(200, 5000);
        }

        /// <summary>Reports the app's crash as its last screen and ends the program.</summary>
        private static void Crash(Exception e)
        {
            Console.Error.WriteLine(e);
            Console.Out.Write("== app crashed: " + e.GetType().Name + ": " + e.Message + " ==\n" + EndOfScreen + "\n");
            Environment.Exit(1);
        }

        private static void Show(string error)
        {
            string text = null;
            MainThread.Invoke(() => text = Screen.Read().Text);
            Console.Out.Write((error != null ? "! " + error + "\n" : "") + text + EndOfScreen + "\n");
        }

        /// <summary>Runs one command on the main thread; returns an error to show, or null.</summary>
        private static string Execute(string line)
        {
            string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts.Length > 0 ? parts[0].ToLowerInvariant() : "";
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (command)
            {
                case "tap":
                    return Screen.Read().Tap(argument);
                case "set":
                    string[] numberAndValue = argument.Split(' ', 2);
                    if (!int.TryParse(numberAndValue[0], out int number))
                        return "usage: set N VALUE";
                    return Screen.Read().Set(number, numberAndValue.Length > 1 ? numberAndValue[1] : "");
                case "back":
                    PhoneSystem.Back();
                    return null;
                case "menu":
                    var flyout = Screen.PagesOnScreen().OfType<FlyoutPage>().LastOrDefault();
                    if (flyout == null)
                        return "no side menu here";
                    flyout.IsPresented = true;
                    return null;
                case "recreate":
                    PhoneSystem.Recreate();
                    return null;
                case "quit":
                    PhoneSystem.Quit();
                    return null;
                case "":
                    return null;
                default:
                    return "unknown command: " + command + " (tap TEXT, set N VALUE, back, menu, wait S, recreate, quit)";
            }
        }

        private static string Wait(string argument)
        {
            if (!double.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double seconds))
                return "usage: wait S";
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            return null;
        }
    }
}
