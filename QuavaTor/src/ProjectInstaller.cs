using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace QuavaTor
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public string ServiceName => VelvirexInstaller.ServiceName;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            new ServiceController(VelvirexInstaller.ServiceName).Start();
        }

        private void VelvirexInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            bool isRun = false;
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController serviceController in services)
            {
                if (serviceController.ServiceName.ToLower() == VelvirexInstaller.ServiceName.ToLower())
                {
                    isRun = true;
                    break;
                }
            }
            
            if (isRun)
            {
                return;
            }

            try
            {
                using (ServiceController sc = new ServiceController(VelvirexInstaller.ServiceName))
                {
                    sc.Start();
                }
            }
            catch (Exception ex){ }
        }

    }

}
