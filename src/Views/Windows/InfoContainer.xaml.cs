/*
 * Hosts a full-width window that stacks info boxes in spContainer and shares its vertical position
 * through Universals.Utility.ContainerTop. The top is set on load from VoiceBoxTop, refreshed
 * after each drag, and reset to -1 when the window closes. Callers add boxes, find a box by user
 * id to refresh or cancel it, and call CheckClose to close the window once no boxes are left.
 */
using HomeWorking.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// InfoContainer.xaml 的交互逻辑
    /// </summary>
    public partial class InfoContainer : Window
    {
        public InfoContainer()
        {
            InitializeComponent();            
            this.Loaded += InfoContainer_Loaded;
            this.Closing += InfoContainer_Closing;
        }

        private void InfoContainer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // -1 marks that no container is open.
            Universals.Utility.ContainerTop = -1;
        }

        private void InfoContainer_Loaded(object sender, RoutedEventArgs e)
        {
            // With VoiceBoxTop at 0 the strip starts below the call window, at its own height
            // plus 2 (both are 240 high). Otherwise it takes the top edge.
            if (Universals.Utility.VoiceBoxTop == 0)
            {
                this.Top = this.Height + 2;
            }
            else
            {
                this.Top = 0;
            }
            
            this.Left = 0;
            // The strip spans the full work-area width, starting at the left edge.
            this.Width = SystemParameters.WorkArea.Width;
            Universals.Utility.ContainerTop = this.Top;
        }

        /// <summary>
        /// 若没有信息框了就关闭容器
        /// </summary>
        public void CheckClose(Action act=null)
        {
            // Close raises the Closing handler, so ContainerTop is already -1 when act runs. Both
            // the close and act are skipped while any box remains.
            if(spContainer.Children.Count == 0)
            {
                this.Close();
                if(act != null)
                {
                    act();
                }
            }
        }
        /// <summary>
        /// 添加一个信息框
        /// </summary>
        public void AddInfoBox(FrameworkElement fe)
        {
            spContainer.Children.Add(fe);
        }

        /// <summary>
        /// 找到对应的信息框并刷新
        /// </summary>
        public Views.CustomControls.AccessOfficeBox SelectBox(AccessInfo ai)
        {
            Views.CustomControls.AccessOfficeBox item = null;
            // Matches each box's Uid against the user id and stops at the first match. Returns
            // null when nothing matches or the container is empty.
            if (spContainer.Children.Count >0)
            {
                foreach(var ele in spContainer.Children)
                {
                    var box = ele as Views.CustomControls.AccessOfficeBox;                    
                    if (box.Uid == ai.UserId)
                    {
                        item = box;
                        box.SetViewState(ai);
                        break;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// 取消信息弹窗
        /// </summary>
        public void CancelBox(string id)
        {
            if (spContainer.Children.Count > 0)
            {
                foreach (var ele in spContainer.Children)
                {
                    var box = ele as Views.CustomControls.AccessOfficeBox;
                    // Only the first box with this id is switched to its cancelled state; no box
                    // is removed here.
                    if (box.Uid == id)
                    {
                        box.SetCancelState();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 支持拖动
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {                
                // DragMove returns only after the button is released, so the Top read next is the
                // dropped position. The exception DragMove throws when the left button is not
                // pressed is ignored.
                DragMove();                
                Universals.Utility.ContainerTop = this.Top;
            }
            catch
            { }
        }
    }
}
