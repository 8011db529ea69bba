using System.ComponentModel;
using System.Windows;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// 聊天与通讯录窗口
    /// </summary>
    public partial class Communication : Window
    {
        private static Communication instance;

        internal static Communication Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Communication();
                }
                return instance;
            }
        }

        public Communication()
        {
            InitializeComponent();
            Closing += Communication_Closing;
        }

        /// <summary>
        /// 关闭即隐藏，Instance 仍可用
        /// </summary>
        private void Communication_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        public void ToVisible()
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
        }

        public void ToMinimized()
        {
            WindowState = WindowState.Minimized;
        }
    }
}
