/*
 * A search box that shows a hint while empty, and passes on every text change with the current
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// 文本框改变监听事件
    /// </summary>
    public class TextChangedArgs : EventArgs
    {
        public string SearchText { get; set; }
    }

    /// <summary>
    /// 搜索框
    /// </summary>
    public partial class SearchBox : UserControl
    {
        public SearchBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 当前文本
        /// </summary>
        public string Txt
        {
            get { return txtSearch.Text; }
        }

        /// <summary>
        /// Raised on each edit of the inner text box, including an edit that clears it.
        /// </summary>
        public event EventHandler<TextChangedArgs> TextChanged;

        private void TxtSearch_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The hint is visible only when the text is null or empty, and is collapsed otherwise.
            txtHint.Visibility = string.IsNullOrEmpty(txtSearch.Text) ? Visibility.Visible : Visibility.Collapsed;
            // With no subscribers the null-conditional call does nothing; each raise carries the
            // text as it is after the change.
            TextChanged?.Invoke(this, new TextChangedArgs { SearchText = txtSearch.Text });
        }
    }
}
