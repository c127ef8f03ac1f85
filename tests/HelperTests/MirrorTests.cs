using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using Velvirex.Helper.TCCP.Mirror;
using Xunit;

namespace HelperTests
{
    public class MirrorTests
    {
        private static readonly byte[] Sps = { 0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1E, 0x95 };
        private static readonly byte[] Pps = { 0, 0, 0, 1, 0x68, 0xCE, 0x3C, 0x80 };
        private static readonly byte[] Idr = { 0, 0, 0, 1, 0x65, 0x88, 0x84, 0x00 };
        private static readonly byte[] NonIdr = { 0, 0, 0, 1, 0x41, 0x9A, 0x02, 0x03 };

        [Fact]
        public void ParameterSetsAndFramesInSeparateBuffersReachTheDecoderInOrder()
        {
            var decoded = new BlockingCollection<byte[]>();
            VideoRawDataHelper.OnVideoFrameDataEvent onFrame = decoded.Add;
            VideoRawDataHelper.Instance.OnVideoFrameData += onFrame;
            try
            {
                foreach (byte[] buffer in new[] { Sps, Pps, Idr, NonIdr })
                {
                    VideoRawDataHelper.Instance.RawDataInput(buffer);
                }

                Assert.True(decoded.TryTake(out byte[] parameterSets, 2000));
                Assert.Equal(Sps.Concat(Pps), parameterSets);
                Assert.True(decoded.TryTake(out byte[] keyFrame, 2000));
                Assert.Equal(Idr, keyFrame);
                Assert.True(decoded.TryTake(out byte[] frame, 2000));
                Assert.Equal(NonIdr, frame);
            }
            finally
            {
                VideoRawDataHelper.Instance.OnVideoFrameData -= onFrame;
            }
        }

        /// <summary>
        /// Runs a C# script against this Velvirex.Helper.dll in a program of its own: the test host
        /// forgives a thread's unhandled exception and ends whatever threads are left.
        /// </summary>
        private static string RunProgram(string script)
        {
            string helper = typeof(VideoRawDataHelper).Assembly.Location;
            var start = new ProcessStartInfo("csharp", "-r:" + helper + " -e \"" + script + " print(\\\"ended\\\");\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process program = Process.Start(start))
            {
                var output = program.StandardOutput.ReadToEndAsync();
                bool exited = program.WaitForExit(20000);
                if (!exited)
                {
                    program.Kill();
                }
                Assert.True(exited, "the program did not end");
                Assert.Equal(0, program.ExitCode);
                return output.Result;
            }
        }

        [Fact]
        public void ProgramsUsingTheMirrorEnd()
        {
            // The helper starts the mirror's threads, and nothing stops them.
            Assert.Contains("ended", RunProgram("var mirror = Velvirex.Helper.TCCP.Mirror.VideoRawDataHelper.Instance;"));

            // Shutting the decoder down while it waits for a frame.
            Assert.Contains("ended", RunProgram(
                "var queue = new Velvirex.Helper.TCCP.Mirror.H264FrameQueue();"
                + " var decoder = new Velvirex.Helper.TCCP.Mirror.DecodeThreadHelper(queue, null);"
                + " decoder.start(); System.Threading.Thread.Sleep(200); decoder.shutdown(); queue.stop();"
                + " System.Threading.Thread.Sleep(300);"));
        }
    }
}
