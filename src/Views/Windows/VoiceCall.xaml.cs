/*
 * Runs one voice call window for both the caller (VoiceInfo.Flag "sInitiator") and the callee. On
 * load it docks to the right edge of the work area, slides in horizontally or vertically depending
 * on Utility.ContainerTop, subscribes to EventExpress.VoiceState and, for the caller, starts the
 * ring animation and a 60-second wait. Command strings from the other side either start the call
 * clock or show a result and schedule a close. The user's buttons send commands through
 * SentMessage and report a summary through VoiceCallRemindingInvoke. The isCallConn and isOverSent
 * flags decide which summary is reported and whether Closing still has to notify the other side.
 * The window's own close paths all go through CloseThis, whose slide-out ends in Close.
 */
using HomeWorking.Models;
using HomeWorking.SceneManager;
using HomeWorking.Universals;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// VoiceCall.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceCall : Window
    {
        private OfficeSceneManager SceneManager;
        /// <summary>
        /// Loaded from the "imgAnim" resource; only InitView, on the caller's side, starts it.
        /// </summary>
        private Storyboard anim;//呼叫动画效果
        /// <summary>
        /// Work-area size read once when the window is constructed; Loaded uses the width to
        /// right-align the window.
        /// </summary>
        double w = SystemParameters.WorkArea.Width;
        double h = SystemParameters.WorkArea.Height;
        VoiceInfo voiceInfo;
        bool isMissedCall;
        /// <summary>
        /// Set by sTeleIsSuccess and cleared after the call length has been reported, so it is
        /// reported once.
        /// </summary>
        bool isCallConn; //是否接通
        bool isOverSent; //结束或超时消息已发出
        /// <summary>
        /// Records which axis the last slide used, so that CloseThis slides out along the same axis
        /// the window came in on.
        /// </summary>
        bool isAnimY = true;
        DispatcherTimer waitTimer;
        DispatcherTimer timer;
        /// <summary>
        /// Start of the connected call; VoiceTimeCount subtracts it from the current time on each
        /// tick.
        /// </summary>
        DateTime TimeNow;
        TimeSpan TimeCount;
        DispatcherTimer voiceTimer;   //通话计时器

        public VoiceCall()
        {
            InitializeComponent();
            Loaded += VoiceCall_Loaded;
        }
        public VoiceCall(VoiceInfo vi)
        {
            InitializeComponent();
            voiceInfo = vi;
            Loaded += VoiceCall_Loaded;
            // Only this constructor hooks Closing, so a window built with the parameterless one
            // skips that cleanup.
            Closing += VoiceCall_Closing;
        }

        /// <summary>
        /// Runs on every close path, including the end of the slide-out in CloseThis. It unhooks
        /// VoiceState so the shared EventExpress stops calling into a closed window, resets
        /// VoiceBoxTop to -1 and stops the window's timers.
        /// </summary>
        private void VoiceCall_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Utility.IsSpeaking = false; //发起通话或者接收通话，此时关闭窗口，需要将此状态设置成假
            // Only the caller notifies the peer here, so a caller who closes while it is still
            // ringing makes the other side close too. Hangup and the timeout have told it already.
            if (voiceInfo != null && voiceInfo.Flag == "sInitiator" && !isOverSent)
            {//当窗口处于等待用户接听状态时，用户关闭窗口或点击取消的时候，要让对方自动关闭
                SceneManager.SentMessage((int)ReceiveMessageType.CommonMsgType, "sIsOver");
            }
            Utility.VoiceBoxTop = -1;
            EventExpress.Instance.VoiceState -= OfficeSceneManager_VoiceState;
            waitTimer?.Stop();
            voiceTimer?.Stop();
            timer?.Stop();
        }

        private void VoiceCall_Loaded(object sender, RoutedEventArgs e)
        {
            // Closing sets this back to false.
            Utility.IsSpeaking = true;
            SceneManager = OfficeSceneManager.Instance;
            if (voiceInfo != null)
            {
                txtName.Text = voiceInfo.UserName;
                if (!string.IsNullOrEmpty(voiceInfo.AvatarUrl))
                {
                    imgAvatar.Source = FileCache.ImageCache(voiceInfo.AvatarUrl, FileCache.ImageType.Avatars);
                }
            }
            Left = w - this.Width;
            if (Utility.ContainerTop == 0)
            {//办公室视图由右向左显示
                // With ContainerTop 0 the window sits one window-height plus 2 below the top and
                // slides in from 210 px to the right; otherwise it sits at the top and drops in
                // from 240 px above.
                Top = this.Height + 2;
                TranslateAnimationX(borTrans, 210, 0);
            }
            else
            {//会议视图由上到下显示
                Top = 0;
                TranslateAnimationY(borTrans, -240, 0);
            }
            // Moved by dragging and reset to -1 in Closing.
            Utility.VoiceBoxTop = Top;//用办公室视图和会议室视图共同使用。
            // Paired with the unsubscription in Closing.
            EventExpress.Instance.VoiceState += OfficeSceneManager_VoiceState;
            anim = (Storyboard)FindResource("imgAnim");
            InitView();
        }
        private void InitView()
        {
            // Only the caller gets the "end" tag, the hidden answer controls, the ringing and the
            // wait timer; the callee's view is left as the XAML defines it.
            if (voiceInfo != null && voiceInfo.Flag == "sInitiator")
            {
                imgHangup.Tag = "end";
                gridAnswer.Visibility = Visibility.Hidden;
                txtCallState.Text = "正在呼叫...";
                WaitResponseTimer();
                txtNoOne.Visibility = Visibility.Hidden;
                anim?.Begin();
            }
        }

        #region 远程服务
        private void OfficeSceneManager_VoiceState(object sender, EventArgs e)
        {
            // The command arrives as the sender string and the EventArgs are not used; a null or
            // empty command is ignored.
            string cmd = (sender as string);
            if (string.IsNullOrEmpty(cmd))
                return;
            // Shown for every command, which also undoes the hiding that WaitResponseTimer does on
            // tick 57.
            spCall.Visibility = Visibility.Visible;
            switch (cmd)
            {
                // The status text is swapped for the clock, and the hangup button is retagged
                // "end" so that the callee's hangup now ends the call rather than refusing it.
                case "sTeleIsSuccess":
                    gridAnswer.Visibility = Visibility.Hidden;
                    txtCallState.Visibility = Visibility.Hidden;
                    txtTimeCount.Visibility = Visibility.Visible;
                    TimeNow = DateTime.Now;
                    VoiceTimeCount();
                    imgHangup.Tag = "end";
                    anim?.Stop();
                    waitTimer?.Stop();
                    isCallConn = true;//为是接通
                    break;
                case "sPersonNo":
                    txtCallState.Text = "对方不在线";
                    CloseTimer(2);
                    EventExpress.Instance?.VoiceCallRemindingInvoke(voiceInfo.UserId, "对方不在线",0);
                    break;
                case "sDuiFangMang":
                    txtCallState.Text = "对方忙碌";
                    EventExpress.Instance?.VoiceCallRemindingInvoke(voiceInfo.UserId, "对方忙碌",0);
                    CloseTimer(2);
                    break;
                case "sRepulse":
                    txtCallState.Text = "对方拒绝通话";
                    waitTimer?.Stop();
                    CloseTimer(2);
                    EventExpress.Instance?.VoiceCallRemindingInvoke(voiceInfo.UserId, "对方拒绝通话",0);
                    break;
                case "sOverTime":
                    txtCallState.Text = "超时未接通";
                    waitTimer?.Stop();
                    CloseTimer(2);
                    EventExpress.Instance?.VoiceCallRemindingInvoke(voiceInfo.UserId, "超时未接通",0);
                    break;
                // The other side ended the call: the window closes on the next tick, and the
                // summary is the call length if the call was connected, otherwise "对方取消通话".
                case "sIsOver":
                    txtCallState.Visibility = Visibility.Visible;
                    txtTimeCount.Visibility = Visibility.Hidden;
                    waitTimer?.Stop();
                    voiceTimer?.Stop();
                    txtCallState.Text = "";
                    CloseTimer(1);
                    if (isCallConn == true)
                    {
                        // A clock showing 00:01:05 produces "通话时长：00:01:05" with a final argument
                        // of 1; every other reminder passes 0.
                        EventExpress.Instance?.VoiceCallRemindingInvoke(voiceInfo.UserId, "通话时长："+ txtTimeCount.Text.Trim(),1);
                        isCallConn = false;
                    }
                    else
                        EventExpress.Instance?.VoiceCallRemindingInvoke(voiceInfo.UserId, "对方取消通话",0);
                    break;
            }
        }
        #endregion

        #region 动画效果

        //y轴动画
        private void AnimationY(TranslateTransform trans, double to)
        {
            DoubleAnimation da = new DoubleAnimation() { To = to, Duration = TimeSpan.FromSeconds(0.4), AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever, AccelerationRatio = 0.1, DecelerationRatio = 0.1 };
            trans.BeginAnimation(TranslateTransform.YProperty, da);
        }

        //y轴动画
        private void TranslateAnimationY(TranslateTransform trans, double from, double to, Action act = null)
        {
            isAnimY = true;
            DoubleAnimation da = new DoubleAnimation() { From = from, To = to, Duration = TimeSpan.FromSeconds(0.2) };
            da.Completed += (s, e) =>
            {
                act?.Invoke();
            };
            trans.BeginAnimation(TranslateTransform.YProperty, da);
        }

        //x轴动画
        private void TranslateAnimationX(TranslateTransform trans, double from, double to, Action act = null)
        {
            isAnimY = false;
            DoubleAnimation da = new DoubleAnimation() { From = from, To = to, Duration = TimeSpan.FromSeconds(0.2) };
            da.Completed += (s, e) =>
            {
                act?.Invoke();
            };
            trans.BeginAnimation(TranslateTransform.XProperty, da);
        }
        #endregion

        #region 事件
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove returns only when the button is released, so the Top stored next is the
                // final position; the catch absorbs the exception it throws when the left button
                // is not pressed.
                DragMove();
                //记录高度
                Utility.VoiceBoxTop = Top;
            }
            catch {
            }
        }

        /// <summary>
        /// 挂断按钮 || 拒绝接听
        /// </summary>
        private void ImgHangup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // "end" hangs up or cancels the call, and "refuse" turns down an incoming call.
            string state = (e.Source as Image).Tag.ToString();
            if (state == "end")
            {
                this.SceneManager.SentMessage((int)ReceiveMessageType.CommonMsgType, "sIsOver");
                // Set so that Closing does not send a second "sIsOver".
                isOverSent = true;
                if (isCallConn == true)//表示接通
                {
                    EventExpress.Instance?.VoiceCallRemindingInvoke(voiceInfo.UserId, "通话时长："+txtTimeCount.Text.Trim(), 1);
                    isCallConn = false;
                }
                else
                    EventExpress.Instance.VoiceCallRemindingInvoke(voiceInfo.UserId, "取消通话",0);
            }
            else if (state == "refuse")
            {
                // No "sIsOver" follows this, because Closing sends it only when Flag is
                // "sInitiator", and InitView gives the caller's button the "end" tag.
                this.SceneManager.SentMessage((int)ReceiveMessageType.CommonMsgType, "sRepulse");
                EventExpress.Instance.VoiceCallRemindingInvoke(voiceInfo.UserId, "拒绝通话",0);
                if (voiceTimer != null)
                {//接通后选择取消，要结束计时
                    voiceTimer.Stop();
                }
            }
            // The clock and any pending close timer are stopped before the slide-out so that
            // neither can start a second CloseThis while it runs.
            voiceTimer?.Stop();//终止话音计时
            timer?.Stop();//终止定时器
            CloseThis();
        }

        private void CloseThis()
        {
            // Y slides 0 to -240 and X slides 0 to 210, each over 0.2 s; Close then raises
            // Closing, which does the cleanup.
            if (isAnimY)
            {
                TranslateAnimationY(borTrans, 0, -240, () => { Close(); });
            }
            else
            {
                TranslateAnimationX(borTrans, 0, 210, () => { Close(); });
            }
        }

        /// <summary>
        /// 应答按钮
        /// </summary>
        private void ImgAnswer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only sends the command; the window switches to the connected view in the
            // sTeleIsSuccess case of OfficeSceneManager_VoiceState.
            this.SceneManager.SentMessage((int)ReceiveMessageType.CommonMsgType, "sTeleIsSuccess");
        }
        #endregion

        #region 工具函数

        //对方等待时间
        public void WaitResponseTimer()
        {
            int count = 60;
            waitTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            waitTimer.Tick += (s, e) =>
            {
                if (--count == 3) //在没等到应答情况下，提前3s做实际取消动作。
                {
                    // On tick 57 of 60 the call panel and status are hidden, the "no one" text is
                    // shown and the ringing stops; spCall stays hidden unless a command arrives.
                    spCall.Visibility = Visibility.Hidden;
                    txtCallState.Visibility = Visibility.Hidden;
                    txtNoOne.Visibility = Visibility.Visible;
                    anim?.Stop();
                }
                if (count <= 0)
                {
                    //发送取消消息
                    this.SceneManager.SentMessage((int)ReceiveMessageType.CommonMsgType, "sOverTime");
                    // Marks the end as already reported, so Closing sends nothing more.
                    isOverSent = true;
                    EventExpress.Instance?.VoiceCallRemindingInvoke(voiceInfo.UserId, "无人接听",0);
                    if (voiceTimer != null)
                    {//接通后选择取消，要结束计时
                        voiceTimer.Stop();
                    }
                    CloseThis();
                    waitTimer.Stop();
                }
            };
            waitTimer.Start();
        }


        /// <summary>
        /// 关闭对话框
        /// </summary>
        /// <param name="count"></param>
        public void CloseTimer(int count = 2)
        {
            // Closes after `count` one-second ticks: 2 gives about 2 s, and 1 or less closes on
            // the first tick. A pending close timer is replaced, so only one close is ever due.
            timer?.Stop();
            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) =>
            {
                if (--count <= 0)
                {
                    if (voiceTimer != null)
                        voiceTimer.Stop();
                    timer.Stop();
                    CloseThis();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// 开始通话，开始计时
        /// </summary>
        public void VoiceTimeCount()
        {
            voiceTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            voiceTimer.Tick += (s, e) =>
            {
                // Elapsed time comes from the clock rather than from counting ticks, so a delayed
                // tick does not skew the display: 3725 s shows as 01:02:05.
                TimeCount = DateTime.Now - TimeNow;
                txtTimeCount.Text = string.Format("{0:00}:{1:00}:{2:00}", TimeCount.Hours, TimeCount.Minutes, TimeCount.Seconds);
            };
            voiceTimer.Start();
        }
        #endregion
    }
}
