/*
 * A text message bubble for the sender's side. The three-argument constructor stores the message
 * text, avatar key and animation flag, and attaches the Loaded handler. That handler sets the text
 * and the avatar from FileCache, and can slide the bubble up from its own height. The
 * parameterless constructor only builds the XAML.
 */
using HomeWorking.Universals;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// MsgBubbleRight.xaml 的交互逻辑
    /// </summary>
    public partial class MsgBubbleRight : UserControl
    {
        private string message = string.Empty;

        private bool isAnim;

        private string avatar = string.Empty;
        public MsgBubbleRight()
        {
            InitializeComponent();
        }

        public MsgBubbleRight(string msg, string imgUrl, bool ani = true)
        {
            InitializeComponent();
            message = msg;
            avatar = imgUrl;
            isAnim = ani;
            // Only this constructor attaches the Loaded handler.
            Loaded += MsgBubbleRight_Loaded;
        }

        private void MsgBubbleRight_Loaded(object sender, RoutedEventArgs e)
        {
            //加载文本
            if (!string.IsNullOrEmpty(message))
            {
                this.txtMsg.Text = message;
            }

            //加载头像
            if (!string.IsNullOrEmpty(avatar))
            {
                this.imgAvatar.Source = FileCache.ImageCache(avatar, FileCache.ImageType.Avatars);
            }

            //执行动画
            if (isAnim)
            {
                TranslateAnimationY(this.UCTrans, this.ActualHeight);
            }
        }

        /// <summary>
        /// Slides Y to 0 over 0.2 s. The ratios 0.2 and 0.3 leave the middle 50% of the time at
        /// constant speed, with a longer slow-down than MsgBubble uses.
        /// </summary>
        private void TranslateAnimationY(TranslateTransform trans, double from)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                From = from,
                To = 0,
                Duration = TimeSpan.FromSeconds(0.2), //持续时间0.2秒
                AccelerationRatio = 0.2, //效果缓入
                DecelerationRatio = 0.3 //效果缓出
            };
            //开始动画，第一个参数是一个属性，第二个参数是一个动画
            trans.BeginAnimation(TranslateTransform.YProperty, doubleAnimation);
        }
    }
}
