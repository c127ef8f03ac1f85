using System;
using System.Linq;
using System.Management;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using ObreRen.Utils;
using Velvirex.CommunicatingModule.LinkCom;
using Windows.Management.Deployment;
using Velvirex.Framework.implement;
using Velvirex.Framework.Moduel;
using Velvirex.Helper.Socket.Models.WeLinkJson.Server;
using Velvirex.Helper.Socket.Models.WeLinkJson.ServerModels;
using Velvirex.Helper;
using Velvirex.ConnectCore;
using Velvirex.ConnectCore.mDNS;
using Velvirex.Helper.TCCP.Models;
using Velvirex.ConnectCore.NFBD;
namespace QuavaTor
{
    public partial class Service : ServiceBase
    {
        System.Type t = typeof(PCConnect);

        PCConnect pcConnect = new PCConnect();
        string dumpDir;

        public Service()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        public void Start()
        {
            string[] args = { "0" };
            this.OnStart(args);
        }

        /// <summary>
        /// 注册通讯IPC
        /// </summary>
        private void RegisterIPCEvent()
        {
            MqttLinkCom.Instance.requestMsgEvent += RequestMsgEvent;
            MqttLinkCom.Instance.responseMsgEvent += ResponseMsgEvent;
            MqttLinkCom.Instance.propertiesMsgEvent += PropertiesMsgEvent;
        }

        private void RequestMsgEvent(RequestModel requestModel)
        {
            StartPCConnectStrategy(requestModel.serviceId, new object[] { requestModel });
        }

        /// <summary>
        /// Replies on the serviceReply topic, the link's own among them: PCConnect has no handler
        /// for replies, so they are only logged.
        /// </summary>
        private void ResponseMsgEvent(ResponseModel responseModel)
        {
            Log.D("ResponseMsgEvent {0} {1} {2}", responseModel.serviceId, responseModel.id, responseModel.flag);
        }

        private void PropertiesMsgEvent(PropertiesModel propertiesModel)
        {
            if (propertiesModel.method.Equals("property.read"))
            {
                StartPCConnectStrategy("GetAppProperty", new object[] { propertiesModel });
            }
          
        }

        /// <summary>
        /// PcConnect策略开始
        /// </summary>
        /// <param name="method"></param>
        /// <param name="objects"></param>
        private bool StartPCConnectStrategy(string method,object[] objects)
        {
            bool isSucceed = true;

            MethodInfo methodInfo = t.GetMethod(method);

            if (methodInfo == null)
            {
                isSucceed = false;
            }
            else {
                try
                {
                    string responseStr = (string)methodInfo.Invoke(pcConnect, objects);
                }
                catch (Exception e)
                {
                    isSucceed = false;
                }
            }

            return isSucceed;
        }

        public void Stop()
        {
            this.OnStop();
        }

        protected override void OnStart(string[] args)
        {
            RegistExceptionCatcher();
            RegisterIPCEvent();
            IsPackageRegistered();
            DiscoverLocalNetHelper.Instance.Initializer();
            BleDiscoveryService.Instance.InitService();
        }

        private static bool IsPackageRegistered()
        {
            try
            {
                string packageFullName = "InstantTransfer_1.0.0.0_neutral__2zdfc5xcqjrrg";

                // 获取当前用户的包列表
                PackageManager packageManager = new PackageManager();
                var packages = packageManager.FindPackagesForUser(string.Empty);
                // 检查是否包含指定的 PackageFullName
                 return packages.Any(pkg => pkg.Id.FullName == packageFullName);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 注册异常捕获工具
        /// </summary>
        private void RegistExceptionCatcher()
        {
            dumpDir = AppDomain.CurrentDomain.BaseDirectory + "dump\\";
            Log.D("DumpDir="+ dumpDir);
            if (!System.IO.Directory.Exists(dumpDir))
            {
                System.IO.Directory.CreateDirectory(dumpDir);
            }
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((sender, e) =>
            {
                Log.ETag("Crash", "CurrentDomain 发生了一个未捕获的异常: {0}", e.ExceptionObject);
                
                MiniDump.WriteDump(dumpDir);
            });

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += new EventHandler<System.Threading.Tasks.UnobservedTaskExceptionEventArgs>((sender, e) =>
            {
                Log.ETag("Crash", "TaskScheduler 发生了一个未捕获的异常: {0}", e.Exception);
                MiniDump.WriteDump(dumpDir);
                e.SetObserved();
            });
        }

        protected override void OnStop()
        {
            DiscoverLocalNetHelper.Instance.Dispose();
            BleDiscoveryService.Instance.StopSocketServer();
        }
    }
}
