/*
 * A chat bubble for a received text message. The constructor stores the text, the avatar key and
 * the animation flag, and Loaded then fills the text block and the avatar from FileCache. It also
 * optionally slides the bubble up by its own height. With the parameterless constructor the fields
 * keep their defaults, so Loaded changes nothing and does not animate.
 */
using HomeWorking.Universals;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// MsgBubble.xaml 的交互逻辑
    /// </summary>
    public partial class MsgBubble : UserControl
    {
        private string message = string.Empty;

        private string avatar = string.Empty;

        private bool isAnim;

        public MsgBubble()
        {
            InitializeComponent();
            // Both constructors attach the same handler, so either way of building the bubble runs
            // it.
            Loaded += MsgBubble_Loaded;
        }

        public MsgBubble(string msg, string imgUrl, bool ani = true)
        {
            InitializeComponent();
            message = msg;
            avatar = imgUrl;
            isAnim = ani;
            Loaded += MsgBubble_Loaded;
        }

        private void MsgBubble_Loaded(object sender, RoutedEventArgs e)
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
        /// Slides Y from the given offset to 0 in 0.2 s; 20% speeds up and 10% slows down, so 70%
        /// of the time runs at constant speed.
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
            };                         //开始动画，第一个参数是一个属性，第二个参数是一个动画
            trans.BeginAnimation(TranslateTransform.YProperty, doubleAnimation);
        }
    }
}
