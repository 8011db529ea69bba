/*
 * Runs the chat window: a recent-chat list, a contacts pane, and a message pane showing either one
 * contact's stored lines or the system messages. Chat lines live in the database. The pane counts
 * how many of the open chat's lines it shows, and ShowNewLines appends only those beyond that
 * count. Sending, receiving and call outcomes therefore all store a line first and then refresh
 * the pane. Select must run before a chat is drawn, because it empties the pane and resets the
 * count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HomeWorking.Models;
using HomeWorking.SceneManager;
using HomeWorking.Universals;
using HomeWorking.Universals.DBQuery;
using HomeWorking.ViewModels;
using HomeWorking.Views.CustomControls;
using Newtonsoft.Json;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// 聊天与通讯录窗口
    /// </summary>
    public partial class Communication : Window
    {
        /// <summary>
        /// 聊天记录类型：1 收到，2 自己发送，3 时间，4 通话未接通，5 通话已接通
        /// </summary>
        private const string MsgReceived = "1";
        private const string MsgSent = "2";
        private const string MsgTime = "3";
        private const string MsgCallFailed = "4";
        private const string MsgCallConnected = "5";

        /// <summary>
        /// Created on the first read of Instance. Because closing only hides the window, the same
        /// window and its event subscriptions last for the whole process.
        /// </summary>
        private static Communication instance;

        internal static Communication Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Communication();
                }
                return instance;
            }
        }

        private ContactInfoViewModel civm;

        /// <summary>
        /// 当前打开的聊天，打开系统消息时为 null
        /// </summary>
        private ContactInfo current;

        /// <summary>
        /// True while the system messages are shown, so an arriving system message is appended
        /// instead of marked unread.
        /// </summary>
        private bool sysOpen;

        /// <summary>
        /// How many of the open chat's stored lines are shown.
        /// </summary>
        private int shownLines;

        public Communication()
        {
            InitializeComponent();
            civm = ContactInfoViewModel.Instance;
            Closing += Communication_Closing;
            // The handlers keep running while the window is hidden, so unread marks and the chat
            // order still change when the window is not shown.
            OfficeSceneManager.ChatInfo += OfficeSceneManager_ChatInfo;
            OfficeSceneManager.SysInfo += OfficeSceneManager_SysInfo;
            EventExpress.Instance.SendMsg += EventExpress_SendMsg;
            EventExpress.Instance.VoiceCallReminding += EventExpress_VoiceCallReminding;
        }

        /// <summary>
        /// 关闭即隐藏，Instance 仍可用
        /// </summary>
        private void Communication_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps the one instance usable, so Instance never
            // returns a closed window, which could not be shown again.
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// 显示窗口，每次都从引擎数据加载联系人、部门与聊天列表
        /// </summary>
        public void ToVisible()
        {
            // The view model reloads before DataContext is set, so the lists reflect the engine
            // data at the moment of showing.
            civm.GetContacts();
            civm.GetDepartmentInfos();
            civm.GetAllChatMembers();
            DataContext = civm;
            Show();
            // Show alone does not restore a minimized window, so the state is reset before
            // Activate brings the window forward.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
        }

        public void ToMinimized()
        {
            WindowState = WindowState.Minimized;
        }

        private void RbChats_Checked(object sender, RoutedEventArgs e)
        {
            // This handler can run during InitializeComponent, before gridChats is assigned, hence
            // the null check.
            if (gridChats != null)
            {
                gridChats.Visibility = Visibility.Visible;
                contacts.Visibility = Visibility.Collapsed;
            }
        }

        private void RbContacts_Checked(object sender, RoutedEventArgs e)
        {
            gridChats.Visibility = Visibility.Collapsed;
            contacts.Visibility = Visibility.Visible;
        }

        private void SbChats_TextChanged(object sender, TextChangedArgs e)
        {
            lvChats.ItemsSource = civm.SearchContacts(e.SearchText);
        }

        private void ChatItem_Selected(object sender, EventArgs e)
        {
            OpenChat((sender as ContactItem).DataContext as ContactInfo);
        }

        private void ChatItem_DeleteChartMember(object sender, EventArgs e)
        {
            // The contact id arrives as the sender, not as a ContactItem.
            string uid = sender as string;
            civm.DeleteChartRecord(uid);
            // When the deleted chat is the open one, the pane is emptied and the send bar hidden,
            // so nothing can be sent to a removed chat.
            if (IsOpen(uid))
            {
                Select(null);
                txtChatName.Text = string.Empty;
                dpSend.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 打开与联系人的聊天
        /// </summary>
        private void OpenChat(ContactInfo ci)
        {
            Select(ci);
            txtChatName.Text = ci.Name;
            dpSend.Visibility = Visibility.Visible;
            ShowNewLines(false);
            // Opening a chat clears its unread flag, both in the list and through the view model.
            civm.SetContactMsgUnreadState(ci.UserID, "0");
        }

        private void CiSys_Selected(object sender, EventArgs e)
        {
            // Select resets sysOpen to false, so it must run before sysOpen is set to true here.
            Select(null);
            sysOpen = true;
            ciSys.IsWorkChatChecked = "1";
            ciSys.IsUnread = "0";
            txtChatName.Text = "系统消息";
            dpSend.Visibility = Visibility.Collapsed;
            using (SysInfo sys = new SysInfo())
            {
                foreach (SysMsg msg in sys.GetSysMsgs())
                {
                    // Select emptied the pane, so the whole stored list is drawn each time the
                    // system messages are opened.
                    spMsgs.Children.Add(new SysMsgBubble(msg, false));
                }
            }
            svMsgs.ScrollToEnd();
        }

        /// <summary>
        /// Marks the chat as the open one, or none when ci is null, and empties the message pane.
        /// </summary>
        private void Select(ContactInfo ci)
        {
            // Unchecks the previous chat and the system item before checking the new one, so at
            // most one item shows as selected.
            if (current != null)
            {
                current.IsWorkChatChecked = "0";
            }
            sysOpen = false;
            ciSys.IsWorkChatChecked = "0";
            current = ci;
            if (ci != null)
            {
                ci.IsWorkChatChecked = "1";
            }
            spMsgs.Children.Clear();
            // Resetting to 0 makes the next ShowNewLines draw the whole history of the chat.
            shownLines = 0;
        }

        private bool IsOpen(string uid)
        {
            return current != null && current.UserID == uid;
        }

        /// <summary>
        /// Adds the open chat's stored lines that are not shown yet.
        /// </summary>
        private void ShowNewLines(bool anim)
        {
            // current must be non-null here. Callers reach this only from OpenChat or after IsOpen
            // has confirmed that current matches the chat.
            using (MicroMsg microMsg = new MicroMsg(current.UserID))
            {
                List<ChatMsg> msgs = microMsg.GetChatMsgs();
                // Draws only the lines not shown yet. With 10 stored lines and shownLines at 8,
                // two bubbles are added and shownLines becomes 10. This relies on lines being only
                // appended while the chat is open.
                foreach (ChatMsg msg in msgs.Skip(shownLines))
                {
                    spMsgs.Children.Add(Bubble(msg, anim));
                }
                shownLines = msgs.Count;
            }
            svMsgs.ScrollToEnd();
        }

        private UIElement Bubble(ChatMsg msg, bool anim)
        {
            switch (msg.MsgType)
            {
                case MsgReceived:
                    // Received and call lines use the open contact's avatar; the signed-in user's
                    // own lines use the avatar from GlobalData.
                    return new MsgBubble(msg.Msg, current.AvatarUrl, anim);
                case MsgTime:
                    // A time line displays its SendTime; its stored text, "Print Time", is never
                    // shown.
                    return new TextBlock { Text = msg.SendTime, Foreground = Brushes.Gray, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 10, 0, 0) };
                case MsgCallFailed:
                case MsgCallConnected:
                    // Passes 1 for a connected call and 0 for a failed one, matching the state
                    // given to VoiceCallRemindingInvoke.
                    return new MsgReminding(msg.Msg, current.AvatarUrl, msg.MsgType == MsgCallConnected ? 1 : 0, anim);
                // MsgSent, and any MsgType not listed above, draw as the signed-in user's own
                // bubble.
                default:
                    return new MsgBubbleRight(msg.Msg, GlobalData.GetAvatar(), anim);
            }
        }

        /// <summary>
        /// Stores a line of the signed-in user's in the chat with uid, after a time line when the
        /// last line is old, and shows it when that chat is open.
        /// </summary>
        private void StoreLine(string uid, string text, string msgType)
        {
            // Uses the format NeedPrintDataTime parses, so later lines can be compared against
            // this one.
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            using (MicroMsg microMsg = new MicroMsg(uid))
            {
                ChatMsg lastMsg = microMsg.GetLatestChatMsg();
                // The first line of a chat gets no time line, since there is no earlier line to
                // compare. If the last line was at 10:00 and it is now 10:06, a time line is
                // stored first and then the text.
                if (lastMsg != null && Utility.NeedPrintDataTime(lastMsg.SendTime))
                {
                    microMsg.InsertMsg(new ChatMsg { UserID = GlobalData.UserID, SendTime = now, Msg = "Print Time", MsgType = MsgTime });
                }
                microMsg.InsertMsg(new ChatMsg { UserID = GlobalData.UserID, SendTime = now, Msg = text, MsgType = msgType });
            }
            // The lines are stored whether or not the chat is open; only drawing them depends on
            // it.
            if (IsOpen(uid))
            {
                ShowNewLines(true);
            }
        }

        private void BtnSend_Click(object sender, RoutedEventArgs e)
        {
            string text = txtInput.Text;
            // Nothing is sent when no chat is open or the text is empty or whitespace.
            if (current == null || string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            // The receiver and the text under the keys of the engine's chat lines (ChatMsg).
            OfficeSceneManager.Instance.SentMessage((int)SendType.SendChatMsg, JsonConvert.SerializeObject(new { sUserID = current.UserID, sMessage = text }));
            // Stores the text as the user's own line and draws it if the chat is open, then moves
            // the chat to the top of the list.
            StoreLine(current.UserID, text, MsgSent);
            civm.ItemMoveToTop(current.UserID);
            txtInput.Clear();
        }

        private void BtnFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            if (current != null && dlg.ShowDialog(this) == true)
            {
                // The file bubble is added straight to the pane. It is not stored here and is not
                // counted in shownLines.
                spMsgs.Children.Add(new FileMsgBubbleRight(dlg.FileName, dlg.SafeFileName, current));
                svMsgs.ScrollToEnd();
            }
        }

        /// <summary>
        /// 收到聊天消息（已由 4016 存储）
        /// </summary>
        private void OfficeSceneManager_ChatInfo(object sender, EventArgs e)
        {
            // The message arrives as the sender; its UserID is the other party's id and names the
            // chat.
            ChatMsg msg = sender as ChatMsg;
            if (IsOpen(msg.UserID))
            {
                ShowNewLines(true);
            }
            else
            {
                // A message for any chat other than the open one marks that chat unread.
                civm.SetContactMsgUnreadState(msg.UserID, "1");
            }
            // In both cases the chat moves to the top of the list.
            civm.ItemMoveToTop(msg.UserID);
        }

        /// <summary>
        /// 收到系统消息（已由 4027 存储）
        /// </summary>
        private void OfficeSceneManager_SysInfo(object sender, EventArgs e)
        {
            if (sysOpen)
            {
                // The system message arrives as the sender and is appended only while the system
                // messages are shown.
                spMsgs.Children.Add(new SysMsgBubble(sender as SysMsg));
                svMsgs.ScrollToEnd();
            }
            else
            {
                ciSys.IsUnread = "1";
            }
        }

        /// <summary>
        /// 打开与联系人的聊天（名片上的消息按钮、4028）
        /// </summary>
        private void EventExpress_SendMsg(object sender, EventArgs e)
        {
            string uid = sender as string;
            ToVisible();
            rbChats.IsChecked = true;
            // A chat missing from the list is added first and then looked up again. If it is still
            // absent, nothing opens.
            if (civm.ChatMembers.FirstOrDefault(c => c.UserID == uid) == null)
            {
                civm.AddChatMember(uid);
            }
            ContactInfo ci = civm.ChatMembers.FirstOrDefault(c => c.UserID == uid);
            if (ci != null)
            {
                OpenChat(ci);
            }
        }

        /// <summary>
        /// 通话结果记入该联系人的聊天
        /// </summary>
        private void EventExpress_VoiceCallReminding(object sender, EventArgs e)
        {
            Tuple<string, string, int> reminding = sender as Tuple<string, string, int>;
            // An Item3 of 1 stores a connected-call line; any other value stores a failed-call
            // line. StoreLine files it under the signed-in user's id, like sent text.
            StoreLine(reminding.Item1, reminding.Item2, reminding.Item3 == 1 ? MsgCallConnected : MsgCallFailed);
        }
    }
}
