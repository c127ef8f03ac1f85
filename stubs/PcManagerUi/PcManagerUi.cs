// Stand-in for the PC-manager UI (VelvirexPcManager): its PCManager gRPC server on 127.0.0.1
// (registry MPort, else 47777) records on the console, a line each, the connect state, cast state,
// phone info and backup messages ConnectCore sends, and answers each agree-connect dialog the way
// the UI does, by calling PCWelink.PhoneConnectAnswers on ConnectCore's port (registry SPort),
// agreeing or refusing as it was told.
using System;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Microsoft.Win32;

namespace PcManagerUi
{
    public class PcManagerUiServer : PCManager.PCManagerBase
    {
        private const string AppData = "SOFTWARE\\VelvirexPcManager";

        /// <summary>The user's answer to the agree-connect dialog.</summary>
        public bool Agree { get; set; } = true;

        private static int PortFromRegistry(string name, int defaultPort)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AppData))
            {
                return int.TryParse(key?.GetValue(name) as string, out int port) ? port : defaultPort;
            }
        }

        private Task<Reply> Record(string call)
        {
            Console.WriteLine("PcManagerUi " + call);
            return Task.FromResult(new Reply { State = ReplyState.Success });
        }

        public override Task<Reply> updateConnectState(UpdateConnectStateRequest request, ServerCallContext context)
        {
            return Record("updateConnectState " + request.State);
        }

        public override Task<Reply> updateCastState(UpdateCastStateRequest request, ServerCallContext context)
        {
            return Record("updateCastState " + request.State);
        }

        public override Task<Reply> setConnectDeviceInfo(CurrentPhone request, ServerCallContext context)
        {
            return Record("setConnectDeviceInfo " + request);
        }

        public override Task<Reply> SendBackupMessage(BackupRequest request, ServerCallContext context)
        {
            return Record("SendBackupMessage " + request.Data);
        }

        /// <summary>The dialog is shown and the call returns; the user's answer goes back on its own call.</summary>
        public override Task<Reply> showAgreeConnectDialog(BleScanPhone request, ServerCallContext context)
        {
            Task<Reply> shown = Record("showAgreeConnectDialog " + request);
            bool agree = Agree;
            Task.Run(() => Answer(request.DeviceId, agree));
            return shown;
        }

        private void Answer(string deviceId, bool agree)
        {
            Channel channel = new Channel("127.0.0.1", PortFromRegistry("SPort", 50162), ChannelCredentials.Insecure);
            try
            {
                Reply reply = new PCWelink.PCWelinkClient(channel).PhoneConnectAnswers(new PhoneConnectRequest { DeviceId = deviceId, IsAgree = agree });
                Record("PhoneConnectAnswers " + deviceId + " " + agree + " -> " + reply.State);
            }
            catch (RpcException e)
            {
                Record("PhoneConnectAnswers failed " + e.Status.StatusCode);
            }
            finally
            {
                channel.ShutdownAsync().Wait();
            }
        }

        /// <summary>PcManagerUi.exe [--refuse]: answers every agree-connect dialog with yes, or with no.</summary>
        public static void Main(string[] args)
        {
            PcManagerUiServer ui = new PcManagerUiServer { Agree = Array.IndexOf(args, "--refuse") < 0 };
            int port = PortFromRegistry("MPort", 47777);
            Server server = new Server
            {
                Services = { PCManager.BindService(ui) },
                Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) }
            };
            server.Start();
            Console.WriteLine("PcManagerUi listening on 127.0.0.1:{0}, answers {1}", port, ui.Agree ? "agree" : "refuse");
            Thread.Sleep(Timeout.Infinite);
            GC.KeepAlive(server);
        }
    }
}
