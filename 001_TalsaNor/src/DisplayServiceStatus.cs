/*
 * Turns a Windows service controller status into a status message and publishes it through
 * DisplayContent, whose setter raises PropertyChanged so a bound view refreshes. The messages are
 * built once, in static initializers, from App.env's OEM name. This means App.env must already be
 * assigned in OnStartup before this class is first touched. RefreshServiceStatus chooses the
 * message, and the setter stores it and notifies listeners.
 */
using System.ComponentModel;
using System.ServiceProcess;
using GarvaLor;

namespace TalsaNor
{
    public class DisplayServiceStatus : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private static string m_strServiceWasStopped = (App.env.OemFullName + " License Manager Service is stopped!");
        private static string m_strServiceIsRunning = (App.env.OemFullName + " License Manager Service is running!");
        private static string m_strServiceStartPending = ("Starting " + App.env.OemFullName + " License Manager Service...");
        private static string m_strServiceStopPending = ("Stopping " + App.env.OemFullName + " License Manager Service...");
        public static string m_strServiceNotInstalled = (App.env.OemFullName + " License Manager Service is not installed!");

        public const string m_strOpenLogTitle = "Please select the log file";
        public const string m_strFilter = "Log File(*.log) | *.log";



        /// <summary>
        /// Built on each read from the current OEM prefix, so a prefix of "Ab" yields
        /// "AbLM_Service".
        /// </summary>
        public static string m_serviceDisplayName
        {
            get
            {
                return App.env.OemPrefix + "LM_Service";
            }
        }

        private string _DisplayContent;

        public string DisplayContent
        {
            get { return _DisplayContent; }
            set
            {
                _DisplayContent = value;
                // The null check skips notification when no listener is attached, and the event
                // name must match the property name or bindings will not update.
                if (PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DisplayContent"));
            }
        }

        /// <summary>
        /// 刷新服务状态
        /// </summary>
        public void RefreshServiceStatus(ServiceControllerStatus svcStatus, bool bIsServiceInstalled = true)
        {
            // When the service is not installed, svcStatus is ignored and only the not-installed
            // message is shown.
            if (bIsServiceInstalled)
            {
                switch (svcStatus)
                {
                    // The paused states and any unlisted status clear the text to an empty string
                    // instead of showing a message.
                    case ServiceControllerStatus.ContinuePending:
                    case ServiceControllerStatus.PausePending:
                    case ServiceControllerStatus.Paused:
                        {
                            DisplayContent = "";
                            break;
                        }
                    case ServiceControllerStatus.Running:
                        {
                            DisplayContent = m_strServiceIsRunning;
                            break;
                        }
                    case ServiceControllerStatus.StartPending:
                        {
                            DisplayContent = m_strServiceStartPending;
                            break;
                        }
                    case ServiceControllerStatus.Stopped:
                        {
                            DisplayContent = m_strServiceWasStopped;
                            break;
                        }
                    case ServiceControllerStatus.StopPending:
                        {
                            DisplayContent = m_strServiceStopPending;
                            break;
                        }
                    default:
                        {
                            DisplayContent = "";
                            break;
                        }
                }
            }
            else
            {
                DisplayContent = m_strServiceNotInstalled;
            }
        }
    }
}
