/*
 * Describes the service for installation. It runs as LocalSystem, and its name and display name
 * are OemPrefix + "LM_Service", the same name GLM_Server sets as ServiceName, so the installed
 * entry matches the running service.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using GarvaLor;

namespace CydaNor
{
    /// <summary>
    /// Lets the AssemblyInstaller in Program find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ComponentModel.IContainer components = null;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            CommonEnvironment env = new CommonEnvironment();

            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

            // 
            // serviceProcessInstaller1
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;

            this.serviceInstaller1.Description = env.OemFullName + " License Manager Service";
            this.serviceInstaller1.DisplayName = env.OemPrefix + "LM_Service";
            this.serviceInstaller1.ServiceName = env.OemPrefix + "LM_Service";

            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }


    }
}
