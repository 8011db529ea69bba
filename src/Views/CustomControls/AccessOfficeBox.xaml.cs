/*
 * Shows a slide-in box for a request to enter an office, either to the user who asked (ActiveFlag
 * "sInitiator"), who can only cancel while waiting, or to the user being asked ("sReceive"), who
 * can agree or refuse. Loading slides the box in, fills name and avatar from the AccessInfo, sets
 * the buttons for that role and applies its Flag through SetViewState. The button handlers send a
 * reply through OfficeSceneManager.SentMessage and then call CloseThis, which slides the box out,
 * removes it and raises InfoClose. The two DispatcherTimers drive the 60-second wait and the short
 * delayed close, and Unloaded stops both.
 */
using HomeWorking.Models;
using HomeWorking.SceneManager;
using HomeWorking.Universals;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// AccessOfficeBox.xaml 的交互逻辑
    /// </summary>
    public partial class AccessOfficeBox : UserControl
    {
        /// <summary>
        /// Assigned in Loaded rather than in a constructor, so the click handlers that send
        /// messages rely on the box having loaded first.
        /// </summary>
        private OfficeSceneManager SceneManager;
        /// <summary>
        /// Null when the parameterless constructor is used; then Loaded only slides the box in and
        /// both buttons just close it.
        /// </summary>
        private AccessInfo ai;
        private DispatcherTimer waitTimer;
        /// <summary>
        /// Replaced by each CloseTimer call, so Unloaded stops only the most recent one.
        /// </summary>
        private DispatcherTimer timer;
        public AccessOfficeBox()
        {
            InitializeComponent();
            Loaded += AccessOfficeBox_Loaded;
        }
        public AccessOfficeBox(AccessInfo info)
        {
            InitializeComponent();
            ai = info;
            Loaded += AccessOfficeBox_Loaded;
            Unloaded += AccessOfficeBox_Unloaded;
        }

        private void AccessOfficeBox_Unloaded(object sender, RoutedEventArgs e)
        {
            waitTimer?.Stop();
            timer?.Stop();
        }

        private void AccessOfficeBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.SceneManager = OfficeSceneManager.Instance;
            // Slides borTrans from 210 to 0 on X; CloseThis plays the reverse, 0 to 210.
            TranslateAnimationX(borTrans, 210, 0);
            if (ai!=null)
            {
                txtName.Text = ai.UserName;
                if (!string.IsNullOrEmpty(ai.ImgUrl))
                {
                    imgAvatar.Source = FileCache.ImageCache(ai.ImgUrl, FileCache.ImageType.Avatars);
                }
                // For the requester, the agree button is hidden and the other button is tagged
                // "cancel", so BtnReject_Click sends a leave reply instead of a refusal.
                if (ai.ActiveFlag == "sInitiator")
                {
                    btnAgree.Visibility = Visibility.Hidden;
                    btnReject.Tag = "cancel";
                    btnReject.Content = "取消";
                    txtCallState.Text = "正在等待对方同意...";
                    WaitResponseTimer();
                }
                else if (ai.ActiveFlag =="sReceive")
                {
                    txtCallState.Text = "请求进入"+ai.OfficeName;
                }
                // A box created with a final Flag already set shows its message and closes on its
                // own, without any button press.
                SetViewState(ai);
            }
        }

        #region 事件
        private void BtnReject_Click(object sender, RoutedEventArgs e)
        {
            // Only the tags "cancel" and "refuse" send a message; any other tag, or a null ai,
            // just closes the box.
            string state = (e.Source as Button).Tag.ToString();
            if (ai!=null)
            {
                if (state == "cancel")
                {//取消
                    SceneManager.SentMessage((int)ReceiveMessageType.LeaveOfficePzReplyType, ai.OfficeID);
                }
                else if (state =="refuse")
                {
                    // Newtonsoft writes the Tuple as an object with Item1, Item2 and Item3, here
                    // user id, office id and "2"; BtnAgree_Click sends the same shape with "1".
                    var jData = JsonConvert.SerializeObject(new Tuple<string, string, string>(ai.UserId, ai.OfficeID, "2"));
                    SceneManager.SentMessage((int)ReceiveMessageType.EnterOfficeReplyType, jData);
                }
            }
            CloseThis();
        }

        /// <summary>
        /// 同意
        /// </summary>
        private void BtnAgree_Click(object sender, RoutedEventArgs e)
        {
            if (ai!=null)
            {
                var jData = JsonConvert.SerializeObject(new Tuple<string, string, string>(ai.UserId, ai.OfficeID, "1"));
                SceneManager.SentMessage((int)ReceiveMessageType.EnterOfficeReplyType, jData);
            }
            CloseThis();
        }

        /// <summary>
        /// Raised with a null sender and null args, only after the slide-out has finished and the
        /// box was removed.
        /// </summary>
        public event EventHandler InfoClose;
        #endregion

        #region 动画
        private void CloseThis()
        {
            // Removal and InfoClose wait for the 0.2 s slide-out, so the box stays on screen while
            // it leaves.
            TranslateAnimationX(borTrans, 0, 210, () =>{
                Utility.RemoveElement(this);
                InfoClose?.Invoke(null, null);
            });
        }

        //x轴动画
        private void TranslateAnimationX(TranslateTransform trans, double from, double to, Action act = null)
        {
            // From is set explicitly, so each slide starts at a fixed position whatever X the
            // previous animation left behind.
            DoubleAnimation da = new DoubleAnimation() { From = from, To = to, Duration = TimeSpan.FromSeconds(0.2) };
            da.Completed += (s, e) =>
            {
                act?.Invoke();
            };
            trans.BeginAnimation(TranslateTransform.XProperty, da);
        }
        #endregion

        #region 工具函数
        public void SetViewState(AccessInfo info)
        {
            if (info!=null)
            {
                // Flag "4" closes at once without a message; "2", "3" and "5" show a message and
                // close after two one-second ticks; any other value leaves the view unchanged.
                switch (info.Flag)
                {
                    case "2":
                        SetMsg("对方不在线");
                        CloseTimer(2);
                        break;
                    case "3":
                        SetMsg("对方已拒绝");
                        CloseTimer(2);
                        break;
                    case "4":
                        CloseThis();
                        break;
                    case "5":
                        SetMsg("对方不在办公室");
                        CloseTimer(2);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 设置角色取消状态
        /// </summary>
        public void SetCancelState()
        {
            SetMsg("对方已取消");
            CloseTimer(2);
        }

        /// <summary>
        /// 设置提示语
        /// </summary>
        public void SetMsg(string msg)
        {
            // The status line and the spActive panel are hidden, not collapsed, so the message in
            // txtNoOne appears without the layout shifting.
            txtCallState.Visibility = Visibility.Hidden;
            spActive.Visibility = Visibility.Hidden;
            txtNoOne.Visibility = Visibility.Visible;
            txtNoOne.Text = msg;
        }

        /// <summary>
        /// 关闭对话框
        /// </summary>
        /// <param name="count"></param>
        public void CloseTimer(int count=2)
        {
            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) =>
            {
                // The lambda captures count and lowers it on each tick: with 2 the box closes on
                // the second tick, about 2 s later, and 1 or less closes on the first.
                if (--count <= 0)
                {
                    CloseThis();
                    timer.Stop();
                }
            };
            timer.Start();
        }

        //对方等待时间
        public void WaitResponseTimer()
        {
            int count = 60;
            waitTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            waitTimer.Tick += (s, e) =>
            {
                // Starting from 60, the "no response" text appears on tick 57 and the box closes
                // on tick 60; nothing is sent to the other side here.
                if (--count == 3) //在没等到应答情况下，提前3s做实际取消动作。
                {
                    SetMsg("对方无回应");
                }
                if (count <= 0)
                {
                    CloseThis();
                    waitTimer.Stop();
                }
            };
            waitTimer.Start();
        }
        #endregion
    }
}
