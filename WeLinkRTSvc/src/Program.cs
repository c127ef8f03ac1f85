using System.ServiceProcess;
using WeLinkRTSvc.RootServiceSrc;

namespace WeLinkRTSvc
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new RootService());
        }
    }
}
