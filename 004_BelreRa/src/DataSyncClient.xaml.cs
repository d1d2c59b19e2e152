/*
 * Shows a window for connecting to a data server, pre-filled with the address and port saved in
 * the config file. On load it translates the UI, hands its controls and translation table to the
 * NetHelper setters, then tries to connect. The connect button repeats the attempt. Each attempt
 * checks the input, calls Connect, writes a timestamped line to the info box and, on success, may
 * save the address before calling SendMessage. Closing only hides the window unless
 * CanCloseWindowFlag is set.
 */
using GarvaLor;
using static GarvaLor.NetHelper;
using System;
using System.Windows;
using System.Windows.Controls;


namespace BelreRa
{
    /// <summary>
    /// DataSyncClient.xaml 的交互逻辑
    /// </summary>
    public partial class DataSyncClient : Window, GarvaLor.NetHelper.Init
    {
        /// <summary>
        /// Loaded from the config file in the constructor; its address and port are written back
        /// after a successful connection when m_bHasConfig is false.
        /// </summary>
        ApplicationSettings m_setting;
        /// <summary>
        /// True only when both the saved address and port are non-empty; a failed connection clears
        /// it so the next success saves the typed values.
        /// </summary>
        bool m_bHasConfig;

        /// <summary>
        /// 是否允许关闭窗口
        /// </summary>
        public bool CanCloseWindowFlag { get; set; }
        /// <summary>
        /// Filled in Window_Loaded; ConnectToServer and InitObject both read it, so they must not
        /// run before the window loads.
        /// </summary>
        System.Windows.ResourceDictionary m_dic;
        /// <summary>
        /// 构造函数
        /// </summary>
        public DataSyncClient()
        {
            this.InitializeComponent();
            CanCloseWindowFlag = false;
            m_setting = PublicMethods.GetConfigObject<ApplicationSettings>(App.env.ConfigFile);
            // For example, a saved address with an empty port leaves m_bHasConfig false, so the
            // first successful connection saves both values.
            if (!string.IsNullOrEmpty(m_setting.ServerIPAddress) && !string.IsNullOrEmpty(m_setting.Port))
            {
                m_bHasConfig = true;
            }
            txt_ipAddress.Text = m_setting.ServerIPAddress;
            txt_port.Text = m_setting.Port;
        }

        /// <summary>
        /// 连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_connect_Click(object sender, RoutedEventArgs e)
        {
            ConnectToServer();
        }

        /// <summary>
        /// 窗口加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageHelper generator = LanguageHelper.CreateInstance(System.Reflection.Assembly.GetAssembly(typeof(MainWindow)), "Lang", m_setting.LangType);
            m_dic = generator.TransTable;
            PageCtrl.LanguageDictExtension.Translate(this, generator.TransTable, true);
            Title = m_dic["数据同步"].ToString();
            /// 初始化对象
            InitObject();
            /// 开始连接
            ConnectToServer();
        }
        /// <summary>
        /// 窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While the flag is false, closing cancels and hides the window, so the same instance
            // can be shown again.
            if (CanCloseWindowFlag == false)
            {
                this.Visibility = Visibility.Hidden;
                e.Cancel = true;
            }
        }
        /// <summary>
        /// 连接到服务器
        /// </summary>
        private void ConnectToServer()
        {
            int nPort;
            System.Net.IPAddress ip;
            // An empty field, an unparsable IP or a non-integer port shows a prompt and returns
            // before the button is disabled.
            if (string.IsNullOrEmpty(txt_ipAddress.Text) || string.IsNullOrEmpty(txt_port.Text)
                || !System.Net.IPAddress.TryParse(txt_ipAddress.Text, out ip)
                || !int.TryParse(txt_port.Text, out nPort))
            {
                MessageBox.Show(string.Format("{0}", m_dic["请检查IP地址与端口号后重试！"]), string.Format("{0}", m_dic["提示"]),
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            btn_connect.IsEnabled = false;
            /// 建立网络连接
            if (!Connect(ip, nPort))
            {
                // The "*" in the translated text is replaced with the typed address.
                var strTip = m_dic["连接至*失败，请重试！"].ToString().Replace("*", txt_ipAddress.Text.ToString());

                /// 在提示信息列表显示提示信息
                txt_info.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, strTip));

                btn_connect.IsEnabled = true;
                m_bHasConfig = false;
                return;
            }

            // An existing saved address is kept even if a different typed one connects.
            if (!m_bHasConfig)
            {
                ///保存本次IP地址和端口号
                m_setting.ServerIPAddress = txt_ipAddress.Text;
                m_setting.Port = txt_port.Text;
                XmlHelper.Object2Xml(App.env.ConfigFile, m_setting);
            }

            /// 在提示信息列表显示提示信息
            /// 已连接到服务器
            txt_info.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["已连接到服务器..."]));

            SendMessage();
        }

        #region 实现Init接口
        /// <summary>
        /// Uses m_dic, so it is called from Window_Loaded only after the table is assigned.
        /// </summary>
        public void InitObject()
        {
            SetButton(btn_connect);
            SetTextBox(txt_info);
            SetScrollViewer(scl_view);
            SetWindow(this);
            SetResDic(m_dic);
        }
        #endregion
    }
}
