using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace AppHubUsersTests
{
    // Raises Program's session-switch handler as SystemEvents does, with config.json and the
    // stand-in registry (registry.reg) written beside the program.
    public class SessionSwitchTests : IDisposable
    {
        private static readonly Type Program = Type.GetType("AppHubUsers.Program, AppHubUsers", true);
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "AppHubUsersTests-" + Guid.NewGuid().ToString("N"));

        public SessionSwitchTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // Each name becomes a value of HKLM\SOFTWARE\AppHubTests that points at <dir>/<name>.
        private void Setup(string entries, params string[] names)
        {
            string reg = "[HKEY_LOCAL_MACHINE\\SOFTWARE\\AppHubTests]\n";
            foreach (string name in names)
            {
                reg += $"\"{name}\"=\"{Path.Combine(dir, name)}\"\n";
            }
            File.WriteAllText(Path.Combine(BaseDir, "registry.reg"), reg);
            File.WriteAllText(Path.Combine(BaseDir, "config.json"), "{ \"TargetProcesses\": [" + entries + "] }");
        }

        private static string Entry(string key, string action, string policy = null)
        {
            return $"{{ \"Key\": \"{key}\", \"Path\": \"SOFTWARE\\\\AppHubTests\", \"Action\": \"{action}\""
                + (policy == null ? "" : $", \"StartPolicy\": \"{policy}\"") + " }";
        }

        // A script that leaves <itself>.ran when it runs.
        private void Script(string name)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "#!/bin/sh\ntouch \"$0.ran\"\n");
            Process.Start("chmod", "+x " + path).WaitForExit();
        }

        private bool Ran(string name)
        {
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, name + ".ran")); i++)
            {
                Thread.Sleep(100);
            }
            return File.Exists(Path.Combine(dir, name + ".ran"));
        }

        private static void Switch(SessionSwitchReason reason)
        {
            Program.GetMethod("HandleUserSwitch", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { reason });
        }

        [Fact]
        public void ConnectStartsListedProgramsButNotBatteryPolicyOnes()
        {
            Script("battery.sh");
            Script("app.sh");
            Setup(Entry("battery.sh", "Start", "SkipStartOnBattery") + "," + Entry("app.sh", "Start"), "battery.sh", "app.sh");

            Switch(SessionSwitchReason.ConsoleConnect);

            Assert.True(Ran("app.sh"));
            Assert.False(File.Exists(Path.Combine(dir, "battery.sh.ran")));
        }

        [Fact]
        public void DisconnectKillsListedProgramOwnedByThisUser()
        {
            string sleeper = Path.Combine(dir, "ahkilltest");
            File.Copy("/bin/sleep", sleeper);
            Process.Start("chmod", "+x " + sleeper).WaitForExit();
            Process running = Process.Start(sleeper, "60");
            try
            {
                Setup(Entry("ahkilltest", "Kill"), "ahkilltest");
                // Main sets the session user before it listens for switches.
                Program.GetField("currentUserName", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, WindowsIdentity.GetCurrent().Name);

                Switch(SessionSwitchReason.ConsoleDisconnect);

                Assert.True(running.WaitForExit(5000));
            }
            finally
            {
                if (!running.HasExited)
                {
                    running.Kill();
                }
            }
        }

        [Fact]
        public void EntryMissingAFieldIsLoggedAndSkippedWhileTheRestRun()
        {
            Script("noaction.sh");
            Script("app.sh");
            string log = Path.Combine(BaseDir, "log.txt");
            long logged = File.Exists(log) ? new FileInfo(log).Length : 0;
            Setup("{ \"Key\": \"noaction.sh\", \"Path\": \"SOFTWARE\\\\AppHubTests\" }," + Entry("app.sh", "Start"), "noaction.sh", "app.sh");

            Switch(SessionSwitchReason.ConsoleConnect);

            Assert.True(Ran("app.sh"));
            Assert.False(File.Exists(Path.Combine(dir, "noaction.sh.ran")));
            Assert.Contains("Invalid process configuration", File.ReadAllText(log).Substring((int)logged));
        }
    }
}
