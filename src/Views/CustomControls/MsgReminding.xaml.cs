/*
 * A reminder bubble that shows a message with an avatar, and marks a decision with an icon chosen
 * from an integer state. The constructor stores text, avatar key, state and animation flag, and
 * attaches the Loaded handler. When the control loads, the handler fills the text and avatar,
 * optionally slides in, and then applies the state.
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
    /// MsgReminding.xaml 的交互逻辑
    /// </summary>
    public partial class MsgReminding : UserControl
    {
        private string message = string.Empty;

        private string avatar = string.Empty;

        private bool isAnim;

        /// <summary>
        /// Only 0 and 1 change the look; any other value leaves both icons and the background as
        /// the XAML defines them.
        /// </summary>
        private int callState;
        public MsgReminding()
        {
            InitializeComponent();
        }

        public MsgReminding(string msg, string imgUrl, int state, bool ani = true)
        {
            InitializeComponent();
            message = msg;
            avatar = imgUrl;
            isAnim = ani;
            callState = state;
            Loaded += MsgReminding_Loaded;
        }

        private void MsgReminding_Loaded(object sender, RoutedEventArgs e)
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
                // Starts one rendered height below its place and slides up to 0.
                TranslateAnimationY(this.UCTrans, this.ActualHeight);
            }

            // State 0 shows img2 and greys the message border, while state 1 shows img1 and leaves
            // the background unchanged.
            if (callState == 0)
            {
                //拒绝
                this.img2.Visibility = Visibility.Visible;
                this.borMsg.Background = Brushes.LightGray;
            }
            else if (callState == 1)
            {
                //通过
                this.img1.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Slides Y to 0 over 0.2 s; 20% speeds up and 30% slows down.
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
