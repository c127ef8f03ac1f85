using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace QuavaTorTests
{
    /// <summary>
    /// One run of QuavaTor's service with its peers, shared by the tests. The service advertises on
    /// every LAN interface it finds, so the run gets a private network namespace (root, unshare and
    /// ip): a loopback, and a LAN of its own (lan0, one end of a veth pair that leads nowhere) for
    /// mDNS; nothing leaves the machine. Inside it: mosquitto, the PC-manager UI stand-in, and
    /// QuavaTorProbe, which starts the service and takes the other side of each job.
    /// </summary>
    public sealed class QuavaTorRun
    {
        private const string Script = @"set -e
export PATH=""$PATH:/usr/sbin:/sbin""
mount -t sysfs sysfs /sys
ip link set lo up
ip link add lan0 type veth peer name lan1
ip addr add 10.213.0.1/24 dev lan0
ip link set lan1 up
ip link set lan0 up
ip route add 224.0.0.0/4 dev lan0
export HOME=""$(mktemp -d)""
cd ""$1""
mosquitto -p 1883 >/dev/null 2>&1 & broker=$!
mono PcManagerUi.exe & ui=$!
sleep 1
timeout 100 mono QuavaTorProbe.exe || true
kill $broker $ui
rm -rf ""$HOME""
";

        private readonly string[] lines;

        public QuavaTorRun()
        {
            string script = Path.GetTempFileName();
            File.WriteAllText(script, Script);
            var output = new ConcurrentQueue<string>();
            var start = new ProcessStartInfo("unshare", string.Format("-nm sh \"{0}\" \"{1}\"", script, AppDomain.CurrentDomain.BaseDirectory))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process run = Process.Start(start))
            {
                run.OutputDataReceived += (s, e) => { if (e.Data != null) output.Enqueue(e.Data); };
                run.ErrorDataReceived += (s, e) => { if (e.Data != null) output.Enqueue(e.Data); };
                run.BeginOutputReadLine();
                run.BeginErrorReadLine();
                if (!run.WaitForExit(150000))
                {
                    run.Kill();
                }
                run.WaitForExit();
            }
            File.Delete(script);
            lines = output.ToArray();
        }

        /// <summary>The lines that start with the prefix, in the order they were printed.</summary>
        public string[] All(string prefix) => lines.Where(l => l.StartsWith(prefix)).ToArray();

        /// <summary>The first line that starts with the prefix; fails with the run's output tail if none.</summary>
        public string Line(string prefix)
        {
            string line = lines.FirstOrDefault(l => l.StartsWith(prefix));
            Assert.True(line != null, "no \"" + prefix + "\" in:\n" + string.Join("\n", lines.Where(l => !l.StartsWith("  at ")).Reverse().Take(60).Reverse()));
            return line;
        }
    }
}
