/*
 * Shows a system message window. The constructor that takes detail hooks Loaded, and on load it
 * puts a non-empty detail into txtDetail. The constructor with no arguments leaves the text
 * unchanged. The window can be dragged and closed with its button.
 */
using System.Windows;
using System.Windows.Threading;
using HomeWorking.Universals.DBQuery;
using System.Windows.Input;
using System.Windows.Controls;
using HomeWorking.Universals;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// SysMsgView.xaml 的交互逻辑
    /// </summary>
    public partial class SysMsgView : Window
    {
        string detail;

        public SysMsgView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor hooks Loaded, so the detail text is set once the window has
        /// loaded.
        /// </summary>
        public SysMsgView(string detail)
        {
            InitializeComponent();
            this.detail = detail;
            Loaded += SysMsgView_Loaded;
        }

        private void SysMsgView_Loaded(object sender, RoutedEventArgs e)
        {
            // A null or empty detail leaves txtDetail as it was.
            if (!string.IsNullOrEmpty(detail))
            {
                txtDetail.Text = detail;
            }
        }

        /// <summary>
        /// 窗口鼠标左键按下移动
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is pressed; the empty catch ignores that.
                DragMove();
            }
            catch
            {

            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        
    }
}
