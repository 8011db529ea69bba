/*
 * A user control with no code-behind logic; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// FileMsgBubble.xaml 的交互逻辑
    /// </summary>
    public partial class FileMsgBubble : UserControl
    {
        public FileMsgBubble()
        {
            InitializeComponent();
        }
    }
}
