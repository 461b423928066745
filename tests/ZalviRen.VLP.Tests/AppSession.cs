using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ZalviRen.VLP.Tests
{
    /// <summary>
    /// Runs the host program (the app on the phone stand-in) as a child process with its own HOME
    /// and drives it with screen commands, as a user would.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        /// <summary>The line the host prints after each screen.</summary>
        public const string EndOfScreen = ">";

        /// <summary>The title line of the main screen, the sensor list shown after sign-in.</summary>
        public const string MainScreen = "== [logo] ==";

        /// <summary>The host program, built into this test project's output folder with its data files.</summary>
        private static readonly string hostDll = Path.Combine(AppContext.BaseDirectory, "ZalviRen.Host.dll");

        private static readonly TimeSpan ScreenTimeout = TimeSpan.FromSeconds(60);
        private static readonly List<string> createdHomes = new List<string>();

        private readonly Process process;
        private readonly BlockingCollection<string> output = new BlockingCollection<string>();
        private readonly StringBuilder errors = new StringBuilder();

        public string Home { get; }

        /// <summary>The last screen the host printed.</summary>
        public string Screen { get; private set; }

        static AppSession()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                foreach (var home in createdHomes)
                {
                    try { Directory.Delete(home, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                }
            };
        }

        private AppSession(string home, IDictionary<string, string> env)
        {
            Home = home;
            var startInfo = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            startInfo.ArgumentList.Add(hostDll);
            startInfo.Environment["HOME"] = home;
            if (env != null)
            {
                foreach (var pair in env)
                    startInfo.Environment[pair.Key] = pair.Value;
            }
            process = new Process { StartInfo = startInfo };
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null)
                    output.CompleteAdding();
                else
                    output.Add(e.Data);
            };
            process.ErrorDataReceived += (s, e) =>
            {
                lock (errors)
                    errors.AppendLine(e.Data);
            };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Screen = ReadScreen();
        }

        /// <summary>A fresh, empty folder, deleted when the test run ends.</summary>
        public static string NewHome()
        {
            string home = Directory.CreateTempSubdirectory("zalviren-home-").FullName;
            lock (createdHomes)
                createdHomes.Add(home);
            return home;
        }

        /// <summary>Starts the app with a fresh, empty home folder (a new install).</summary>
        public static AppSession Start()
        {
            return new AppSession(NewHome(), null);
        }

        /// <summary>Starts the app with the given home folder and extra environment variables.</summary>
        public static AppSession Start(string home, IDictionary<string, string> env = null)
        {
            return new AppSession(home, env);
        }

        /// <summary>Sends one command; returns the next screen with any lines printed since the previous one.</summary>
        public string Do(string command)
        {
            if (process.HasExited)
                throw new InvalidOperationException("the app has ended; last screen:\n" + Screen);
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            Screen = ReadScreen();
            return Screen;
        }

        /// <summary>Allows the permission prompt if shown, then signs in as the account and waits for the main screen.</summary>
        public string SignIn(string account)
        {
            if (Screen.Contains("[Allow]"))
                Do("tap Allow");
            Do("tap Sign in");
            Do("set 1 " + account);
            Do("tap Sign in");
            if (!WaitForMainScreen().Contains(MainScreen))
                throw new InvalidOperationException("not signed in as " + account + ":\n" + Screen);
            return Screen;
        }

        /// <summary>Waits up to ten seconds for the main screen; returns the last screen.</summary>
        public string WaitForMainScreen()
        {
            for (int i = 0; i < 20 && !Screen.Contains(MainScreen); i++)
                Do("wait 0.5");
            return Screen;
        }

        private string ReadScreen()
        {
            var screen = new StringBuilder();
            var deadline = DateTime.UtcNow + ScreenTimeout;
            while (true)
            {
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    Kill();
                    throw new TimeoutException("no screen from the host within " + ScreenTimeout + ":\n" + screen + Errors());
                }
                if (!output.TryTake(out string line, left))
                {
                    if (output.IsCompleted)
                        return screen.ToString();
                    continue;
                }
                if (line == EndOfScreen)
                    return screen.ToString();
                screen.Append(line).Append('\n');
            }
        }

        private string Errors()
        {
            lock (errors)
                return errors.Length > 0 ? "\nstderr:\n" + errors : "";
        }

        private void Kill()
        {
            try { process.Kill(true); } catch (InvalidOperationException) { }
        }

        /// <summary>Waits for the app to end by itself.</summary>
        public bool WaitForEnd(int milliseconds = 30000) => process.WaitForExit(milliseconds);

        /// <summary>Sends quit and waits for the app to end.</summary>
        public void Dispose()
        {
            if (!process.HasExited)
            {
                try
                {
                    process.StandardInput.WriteLine("quit");
                    process.StandardInput.Close();
                }
                catch (IOException) { }
                if (!process.WaitForExit(30000))
                    Kill();
            }
            process.Dispose();
        }
    }
}
