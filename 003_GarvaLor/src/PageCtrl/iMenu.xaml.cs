/*
 * A clickable menu entry that shows an icon and a name and keeps the tab index it was created
 * with; a click raises SendMenuIndex with that index, and SetSelected shows or hides its selection
 * marker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PageCtrl
{
    /// <summary>
    /// Interaction logic for iMenu.xaml
    /// </summary>
    public partial class iMenu : UserControl
    {
        /// <summary>
        /// Holds -1 until Init stores the index passed to the constructor.
        /// </summary>
        private int m_iTabIndex = -1;
        
        public event MenuSwitch SendMenuIndex;

        public iMenu(string strMenuName, int iTabIndex, ImageSource image)
        {
            InitializeComponent();

            Init(strMenuName, iTabIndex, image);
        }

        public void SetMenuName(string menuName)
        {
            lbl_menuName.Content = menuName;
        }

        public void SetSelected(bool bSelected)
        {
            if (bSelected)
            {
                Menu_Selected.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the marker's layout space, so the entry keeps its size when
                // deselected.
                Menu_Selected.Visibility = Visibility.Hidden;
            }
        }

        private void Menu_Click(object sender, MouseButtonEventArgs e)
        {
            // Every click sends the stored index, even when this entry is already selected.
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
