using System;
using System.IO;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Threading;
using GarvaLor;

namespace TalsaNor
{
    /// <summary>
    /// ServiceControl.xaml 的交互逻辑: service status, start/stop, and the log file the service follows.
    /// </summary>
    public partial class ServiceControl : Window
    {
        // Built here, after App.OnStartup has set App.env for DisplayServiceStatus's static texts.
        private DisplayServiceStatus m_status = new DisplayServiceStatus();
        private ServiceController m_controller = new ServiceController(DisplayServiceStatus.m_serviceDisplayName);
        private GLMServiceSettings m_setting;
        private DispatcherTimer m_timer;

        public ServiceControl()
        {
            InitializeComponent();
            this.DataContext = m_status;
            m_setting = GLMServiceSettings.GetServiceConfig(App.env.ConfigFile);
            this.txt_logPath.Text = m_setting.LogPath;

            RefreshStatus();
            m_timer = new DispatcherTimer();
            m_timer.Interval = new TimeSpan(0, 0, 1);
            m_timer.Tick += (sender, e) => RefreshStatus();
            m_timer.Start();
        }

        private void RefreshStatus()
        {
            // Refresh drops the cached status, so Status asks the service manager again.
            m_controller.Refresh();
            try
            {
                m_status.RefreshServiceStatus(m_controller.Status);
            }
            catch (InvalidOperationException)
            {
                // Status throws when no service of that name is installed.
                m_status.RefreshServiceStatus(ServiceControllerStatus.Stopped, false);
            }
        }

        private void Btn_start_Click(object sender, RoutedEventArgs e)
        {
            ControlService(m_controller.Start);
        }

        private void Btn_stop_Click(object sender, RoutedEventArgs e)
        {
            ControlService(m_controller.Stop);
        }

        private void ControlService(Action action)
        {
            try
            {
                action();
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            RefreshStatus();
        }

        /// <summary>
        /// Saves the chosen log file into Config.xml; the service reads it when it starts.
        /// </summary>
        private void Btn_browse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = DisplayServiceStatus.m_strOpenLogTitle;
            dlg.Filter = DisplayServiceStatus.m_strFilter;
            if (dlg.ShowDialog(this) != true)
                return;

            m_setting.LogPath = dlg.FileName;
            m_setting.WatchedDirectory = Path.GetDirectoryName(dlg.FileName);
            m_setting.WatchedFileName = Path.GetFileName(dlg.FileName);
            if (XmlHelper.Object2Xml(App.env.ConfigFile, m_setting))
                this.txt_logPath.Text = m_setting.LogPath;
        }
    }
}
