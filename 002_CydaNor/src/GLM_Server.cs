/*
 * Windows service host. The constructor must build the shared CommonEnvironment before
 * InitializeComponent, which reads it for ServiceName. OnStart allows one error dialog, starts the
 * file-size timer and then the first analysis pass; OnStop only stops the timer.
 */
using System.ServiceProcess;
using GarvaLor;

namespace CydaNor
{
    public class GLM_Server : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        public static bool b_CanShowErrorDialog = false;
        /// <summary>
        /// Shared with GLMServiceCore and RefreshExplorer, which read the config file path from it.
        /// </summary>
        public static CommonEnvironment env = null;

        public GLM_Server()
        {
            env = new CommonEnvironment();
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            b_CanShowErrorDialog = true;

            RefreshExplorer.Start2Refresh();

            GLMServiceCore.Start2Watch();
        }

        protected override void OnStop()
        {
            RefreshExplorer.StopRefreshing();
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
            this.components = new System.ComponentModel.Container();

            this.ServiceName = (env.OemPrefix + "LM_Service");
        }

    }
}
