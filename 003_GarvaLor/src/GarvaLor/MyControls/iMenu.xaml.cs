/*
 * A clickable menu entry showing an icon and a label; a click raises SendMenuIndex with the tab
 * index the entry was built with.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace GarvaLor.MyControls
{
    public delegate void MenuSwitch(int iTabIndex);

    /// <summary>
    /// iMenu.xaml 的交互逻辑
    /// </summary>
    public partial class iMenu : UserControl
    {
        /// <summary>
        /// Stays -1 until Init stores the index passed to the constructor.
        /// </summary>
        private int m_iTabIndex = -1;

        public event MenuSwitch SendMenuIndex;

        public iMenu(string strMenuName, int iTabIndex, ImageSource image)
        {
            InitializeComponent();
            Init(strMenuName, iTabIndex, image);
        }

        private void Menu_Click(object sender, MouseButtonEventArgs e)
        {
            SendMenuIndex(m_iTabIndex);
        }

        private void Init(string strMenuName, int iTabIndex, ImageSource image)
        {
            m_iTabIndex = iTabIndex;
            img_icon.Source = image;
            img_icon.Stretch = Stretch.Uniform;

            lbl_menuName.Content = strMenuName;

        }
    }
}
