// Stand-in for the suite's elevated system service: its SystemService gRPC server on
// 127.0.0.1:33649 turns the PC's mobile hotspot toward a phone on and off. Here the hotspot is the
// state it keeps: on for the phone IP it was given, off when asked; each change is printed.
using System;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using gSystemService.Protos;

namespace SystemServiceStandIn
{
    public class HotspotService : SystemService.SystemServiceBase
    {
        private readonly object hotspotLock = new object();

        /// <summary>The phone the hotspot is shared with; null while it is off.</summary>
        public string SharedWith { get; private set; }

        public override Task<HotspotReply> TurnOnHotspot(TurnOnHotspotRequest request, ServerCallContext context)
        {
            lock (hotspotLock)
            {
                bool success = !string.IsNullOrEmpty(request.Ip);
                if (success)
                {
                    SharedWith = request.Ip;
                }
                Console.WriteLine("SystemService TurnOnHotspot {0} -> {1}", request.Ip, success);
                return Task.FromResult(new HotspotReply { Success = success });
            }
        }

        public override Task<HotspotReply> TurnOffHotspot(TurnOffHotspotRequest request, ServerCallContext context)
        {
            lock (hotspotLock)
            {
                Console.WriteLine("SystemService TurnOffHotspot (was shared with {0})", SharedWith ?? "nobody");
                SharedWith = null;
                return Task.FromResult(new HotspotReply { Success = true });
            }
        }

        public static void Main(string[] args)
        {
            Server server = new Server
            {
                Services = { SystemService.BindService(new HotspotService()) },
                Ports = { new ServerPort("127.0.0.1", 33649, ServerCredentials.Insecure) }
            };
            server.Start();
            Console.WriteLine("SystemService listening on 127.0.0.1:33649");
            Thread.Sleep(Timeout.Infinite);
            GC.KeepAlive(server);
        }
    }
}
