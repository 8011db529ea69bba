using System;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// 文本框改变监听事件
    /// </summary>
    public class TextChangedArgs : EventArgs
    {
        /// <summary>
        /// Holds the box text at the time of the change.
        /// </summary>
        public string SearchText { get; set; }
    }
}
