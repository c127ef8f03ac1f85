using System.ServiceProcess;

namespace WeLinkRTSvc.RootServiceSrc
{
    /// <summary>
    /// The WeLinkRTSvc system service: sends the device-activity reports while it runs.
    /// </summary>
    public class RootService : ServiceBase
    {
        private PcDeviceActive.PcDeviceActive pcDeviceActive;

        public RootService()
        {
            ServiceName = "WeLinkRTSvc";
        }

        protected override void OnStart(string[] args)
        {
            pcDeviceActive = new PcDeviceActive.PcDeviceActive(false);
            _ = pcDeviceActive.PcDeviceActiveReport();
            _ = pcDeviceActive.PcDeviceActiveFirstReport();
        }

        protected override void OnStop()
        {
            pcDeviceActive?.Destroy();
        }
    }
}
