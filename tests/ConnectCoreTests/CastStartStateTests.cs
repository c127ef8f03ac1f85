using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Velvirex.ConnectCore;
using Velvirex.Helper.Enums;
using Velvirex.Helper.TCCP.Models;
using Xunit;

// The tests set the one SupplyProperties instance that the core reads, so they take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectCoreTests
{
    public class CastStartStateTests
    {
        /// <summary>Tells when StartCast's waiter has logged its start and begins polling.</summary>
        private class WaiterStart : StringWriter
        {
            public readonly ManualResetEventSlim Logged = new ManualResetEventSlim();
            public override void WriteLine(string value)
            {
                if (value.EndsWith("StartCast WaitForResponse")) Logged.Set();
            }
        }

        [Fact]
        public void CastWindowThatAnswersRunningGetsTheCastCommandAndIsNotRelaunched()
        {
            SupplyProperties.Instance.currentPhone = new SupplyProperties.CurrentPhone { phoneIp = "127.0.0.1", port = 8613 };
            TextWriter console = Console.Out;
            WaiterStart waiter = new WaiterStart();
            Console.SetOut(waiter);
            LocalSocketServerHelper server = LocalSocketServerHelper.Instance;
            server.CreateServer();
            // The peer stands where the cast window connects: 127.0.0.1:castIpcPort.
            TcpClient peer = null;
            for (int i = 0; peer == null && i < 100; i++)
            {
                try { peer = new TcpClient("127.0.0.1", server.castIpcPort); }
                catch (SocketException) { Thread.Sleep(20); }
            }
            try
            {
                SpinWait.SpinUntil(server.CanConnect, 2000);
                BinaryReader reader = new BinaryReader(peer.GetStream());
                BinaryWriter writer = new BinaryWriter(peer.GetStream());

                TccpCastUtil.StartCast();
                Assert.Equal("CAST", new string(reader.ReadChars(4)));
                Assert.Equal((int)SocketCode.CMD_S2C_GET_STARTSTATE, reader.ReadInt32());
                Assert.True(waiter.Logged.Wait(10000));
                writer.Write(new[] { 'C', 'A', 'S', 'T' });
                writer.Write((int)SocketCode.CMD_C2S_GET_STARTSTATE_ACK);
                // The answer arrives a little after its header, well within the waiter's 100 ms.
                Thread.Sleep(20);
                writer.Write(false);

                // A relaunch would close this connection instead.
                Assert.Equal("CAST", new string(reader.ReadChars(4)));
                Assert.Equal((int)SocketCode.CMD_S2C_CAST, reader.ReadInt32());
            }
            finally
            {
                Console.SetOut(console);
                server.StopServer();
                peer?.Close();
            }
        }
    }
}
