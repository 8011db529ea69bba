/*
 * A custom message window that shows a message and a caption, with either one confirm button or a
 * Yes/No pair. Callers pass text to a constructor or call SetMsgBox, then subscribe to ResultYes
 * or ResultNo to learn which choice closed the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HomeWorking.Views
{
    /// <summary>
    /// MsgBox.xaml 的交互逻辑
    /// </summary>
    public partial class MsgBox : Window
    {
        public MsgBox()
        {
            InitializeComponent();
        }

        public MsgBox(string msg)
        {
            InitializeComponent();
            SetMsgBox(msg);
        }
        public MsgBox(string msg, string caption)
        {
            InitializeComponent();
            SetMsgBox(msg, caption);
        }
        public MsgBox(string msg, string caption, MessageBoxButton mbButton)
        {
            InitializeComponent();
            SetMsgBox(msg, caption, mbButton);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is no longer pressed, so any exception is
            // ignored and the window simply does not move.
            try
            {
                this.DragMove();
            }
            catch
            {
            }
        }
        /// <summary>
        /// A null or empty msg or caption keeps the text set in XAML, and any button value other
        /// than OK or YesNo leaves both button areas as they were. For example, SetMsgBox("Saved")
        /// shows the confirm button and hides the Yes/No panel.
        /// </summary>
        public void SetMsgBox(string msg, string caption = "",
            MessageBoxButton mbButton = MessageBoxButton.OK)
        {
            if (!string.IsNullOrEmpty(msg))
                txtMsg.Text = msg;
            if (!string.IsNullOrEmpty(caption))
                txtCaption.Text = caption;
            if (mbButton == MessageBoxButton.OK)
            {
                btnConfirm.Visibility = Visibility.Visible;
                spYesNo.Visibility = Visibility.Collapsed;
            }
            else if (mbButton == MessageBoxButton.YesNo)
            {
                btnConfirm.Visibility = Visibility.Collapsed;
                spYesNo.Visibility = Visibility.Visible;
            }
        }
        public event EventHandler<MessageBoxResult> ResultYes;
        public event EventHandler<MessageBoxResult> ResultNo;
        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            // The event fires before Close, so handlers run while the window is still open.
            ResultYes?.Invoke(this, MessageBoxResult.Yes);
            this.Close();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            ResultNo?.Invoke(this, MessageBoxResult.No);
            this.Close();
        }
    }
}
