/*
 * A bubble for a system message that shows its Msg text and can optionally slide in. Its detail
 * button opens a separate SysMsgView window for the message's AuthorityDetails. The parameterless
 * constructor leaves the message null, so loading then changes no text and clicking the button
 * does nothing.
 */
using HomeWorking.Models;
using HomeWorking.Universals;
using HomeWorking.Views.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// SysMsgBubble.xaml 的交互逻辑
    /// </summary>
    public partial class SysMsgBubble : UserControl
    {
        private SysMsg sm;
        private bool isAnim;
        public SysMsgBubble()
        {
            InitializeComponent();
            Loaded += SysMsgBubble_Loaded;
        }

        public SysMsgBubble(SysMsg sm, bool ani = true)
        {
            InitializeComponent();
            this.sm = sm;
            isAnim = ani;
            Loaded += SysMsgBubble_Loaded;
        }

        private void SysMsgBubble_Loaded(object sender, RoutedEventArgs e)
        {
            // When sm is null, the text block keeps what the XAML gives it.
            if (sm != null)
            {
                this.txtMsg.Text = sm.Msg;
            }
            //执行动画
            if (isAnim)
            {
                // The start offset is the bubble's own rendered height, so it rises into place.
                TranslateAnimationY(this.UCTrans, this.ActualHeight);
            }
        }

        /// <summary>
        /// Slides Y to 0 over 0.2 s; 20% speeds up and 10% slows down.
        /// </summary>
        private void TranslateAnimationY(TranslateTransform trans, double from)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                From = from,
                To = 0,
                Duration = TimeSpan.FromSeconds(0.2), //持续时间0.2秒
                AccelerationRatio = 0.2, //效果缓入
                DecelerationRatio = 0.1 //效果缓出
            };
            //开始动画，第一个参数是一个属性，第二个参数是一个动画
            trans.BeginAnimation(TranslateTransform.YProperty, doubleAnimation);
        }

        /// <summary>
        /// Each click opens a new non-modal window with Show. Repeated clicks open more windows and
        /// do not reuse one.
        /// </summary>
        private void BtnShowDetail_Click(object sender, RoutedEventArgs e)
        {
            if (sm != null)
            {
                SysMsgView smv = new SysMsgView(sm.AuthorityDetails);
                smv.Show();
            }
        }
    }
}
