/*
 * A WPF window whose code only loads the content defined in its XAML.
 */
using System.Windows;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// 三维场景加载中的遮罩
    /// </summary>
    public partial class Loading : Window
    {
        public Loading()
        {
            InitializeComponent();
        }
    }
}
