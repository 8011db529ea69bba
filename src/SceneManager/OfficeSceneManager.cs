/*
 * Drives a native 3D office scene from a dedicated worker thread and turns the scene's numbered
 * events into WPF windows, shared data updates and static events. StartMeetingSceneThread launches
 * ThreadStart. That method creates the native interface, registers the nested listener, waits on
 * TdThreadResetEvent until it is signalled, then loops on State and calls Run on the window's
 * dispatcher on each pass. The listener's OnEvent routes protocol numbers to helpers that read the
 * event's string payload, decode it as ANSI or UTF-8 JSON, and update GlobalData, view models, the
 * local message store or dialogs. The two sides share the singleton's fields: the listener sets
 * State or the photo flags, and the worker loop reads them on its next pass. Outgoing text goes
 * back through SentMessage or SentMessage1, which hold it in unmanaged memory only for the length
 * of one SendEvent call.
 */
using AForge.Controls;
using HomeWorking.Models;
using HomeWorking.Universals;
using HomeWorking.Universals.DBQuery;
using HomeWorking.ViewModels;
using HomeWorking.Views;
using HomeWorking.Views.CustomControls;
using HomeWorking.Views.Windows;
using Meeting3D;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace HomeWorking.SceneManager
{
    /// <summary>
    /// Owns the native scene interface and the single worker thread that renders into the scene
    /// window; it is reached only through Instance because the constructor is private.
    /// </summary>
    internal class OfficeSceneManager
    {
        /// <summary>
        /// Guards only the creation step inside Instance; no other member takes this lock.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Win32 multimedia call that returns the number of waveform output devices present; being
        /// static, it can be called without an instance.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern int waveOutGetNumDevs();

        #region 属性，字段

        /// <summary>
        /// Wrapper over the native scene engine, created once in the constructor and shared by the
        /// worker thread, the UI dispatcher and the listener, which reaches it through Instance.
        /// </summary>
        internal twMeeting3DInterface m_3dInterface { get; set; }

        /// <summary>
        /// Set by Stop3dThread and checked by ThreadStart both before and after its wait, so a stop
        /// request that arrives while the thread sleeps is seen as soon as the event is signalled.
        /// </summary>
        bool m_IsStop3dThread = false;

        /// <summary>
        /// When true, ThreadStart skips the wait on TdThreadResetEvent and instead opens or
        /// refocuses the scene window on that window's dispatcher, clearing the flag there
        /// afterwards.
        /// </summary>
        bool m_IsChanging3dWindow = false;

        private Meeting3D.enAppCameraFormat CameraFormat { get; set; }

        internal Window m_3dOwner;

        /// <summary>
        /// 当前打开的窗口
        /// </summary>
        internal OfficeSceneContainer Current3dWindow { get; set; }

        //3d线程
        internal Thread TdThread { get; set; }
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne in ThreadStart and the event then closes
        /// again; it is created unsignalled, so the thread blocks until something signals it.
        /// </summary>
        internal AutoResetEvent TdThreadResetEvent;//控制三维线程运行与打开三维窗口后线程切换

        /// <summary>
        /// Reset to false at the top of every outer pass and set to true only after InitView
        /// succeeds; while it is false, the Running branch sleeps 50 ms instead of rendering.
        /// </summary>
        bool m_IsRunning = false;

        DateTime m_FrameTime;

        //3d状态
        internal TdState State { get; set; }

        //当前打开场景id
        internal int RoomScenceID { get; set; }

        /// <summary>
        /// Native handle of the host window, passed to InitView together with TdWindowWidth and
        /// TdWindowHeight each time the Stop state rebuilds the view, so all three must be set
        /// before the thread is signalled.
        /// </summary>
        internal IntPtr TdWindowPtr { get; set; }

        internal uint TdWindowWidth { get; set; }

        internal uint TdWindowHeight { get; set; }

        /// <summary>
        /// Set by the listener after the user confirms a local image crop; the render loop clears
        /// it and calls UsePhotoCropFinish once, and it takes precedence over m_IsTakePhotoOk when
        /// both are set in the same pass.
        /// </summary>
        internal bool m_IsChooseLocalPicOk;

        /// <summary>
        /// Camera counterpart of m_IsChooseLocalPicOk; the render loop clears it and turns it into
        /// one UseCameraPhotoCropFinish call, but only in a pass where the local-picture flag is
        /// false.
        /// </summary>
        internal bool m_IsTakePhotoOk;

        /// <summary>
        /// Re-entry guard for SelectLocalImage114: while it is true, further protocol 114 events
        /// are ignored, so only one image dialog chain is open at a time.
        /// </summary>
        internal bool EditImage { get; set; }

        #endregion 属性，字段

        #region 单例模式

        /// <summary>
        /// 保证实例为null的时候再去创建对象，否则返回保存的唯一实例
        /// </summary>
        private static OfficeSceneManager instance = null;

        /// <summary>
        /// Double-checked creation: the unlocked null test keeps the common path free of locking,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// building an instance.
        /// </summary>
        internal static OfficeSceneManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new OfficeSceneManager();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion 单例模式

        /// <summary>
        /// Login payload stored by Open3dWindow(string) and sent as protocol 1001 from StartUpdate,
        /// but only after the update check lets the app continue.
        /// </summary>
        private string loginJson;

        /// <summary>
        /// Protocol number used for the fixed scene-switch message sent right after InitView
        /// succeeds.
        /// </summary>
        private int LanCode = 255;

        /// <summary>
        /// 初始化3D类
        /// </summary>
        private OfficeSceneManager()
        {
            // The native object exists from construction, but its Create call happens later, on
            // the worker thread, in ThreadStart.
            m_3dInterface = new twMeeting3DInterface();
            TdThreadResetEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Each call builds and starts a new thread running ThreadStart and keeps it in TdThread.
        /// </summary>
        public void StartMeetingSceneThread()
        {
            TdThread = new Thread(ThreadStart);
            TdThread.Start();
        }

        public void ThreadStart()
        {
            // The data directory string is copied to an ANSI buffer for the native Create call and
            // freed right after that call returns.
            IntPtr dataDirPtr = Marshal.StringToHGlobalAnsi(Utility.RoamingDataDir);
            unsafe
            {
                m_3dInterface.Create((sbyte*)dataDirPtr);
            }

            Marshal.FreeHGlobal(dataDirPtr);
            // The listener is registered before the loop, so it is in place before any view is
            // created.
            m_3dInterface.SetMeeting3DEventListener(new MeetingSceneEventListener());

            while (true)
            {
                // Each outer pass starts from Stop with rendering off, whether the previous view
                // closed normally or failed to create.
                State = TdState.Stop;
                m_IsRunning = false;

                if (m_IsStop3dThread)
                {
                    break;
                }

                // Normally the thread parks here until TdThreadResetEvent is set; in window-change
                // mode it instead opens the window on the window's own dispatcher, since a WPF
                // window may only be touched from its owning thread.
                if (m_IsChanging3dWindow == false)
                {
                    TdThreadResetEvent.WaitOne();
                }
                else
                {
                    if (Current3dWindow != null)
                    {
                        Current3dWindow.Dispatcher.Invoke(() =>
                        {
                            Open3dWindow();
                            // The flag is cleared inside the dispatcher call, after Open3dWindow
                            // runs, so the next outer pass waits normally.
                            m_IsChanging3dWindow = false;
                        });
                    }
                }

                // Checked again because Stop3dThread signals the event to wake the thread; without
                // this second test the thread would go on to build a view after being asked to
                // stop.
                if (m_IsStop3dThread)
                {
                    break;
                }

                State = TdState.Stop;
                // isViewCreated tells the code after the loop whether a view exists to close;
                // isLooping ends the render loop on a create failure or a close request.
                bool isViewCreated = true;
                bool isLooping = true;
                while (isLooping)
                {
                    switch (State)
                    {
                        case TdState.Stop:
                            // Any previous view is closed before InitView, so each pass starts
                            // from a fresh view built on the current handle and size.
                            m_3dInterface.CloseView();
                            // The handle goes through long because IntPtr converts explicitly to
                            // long, and from there to the unsigned form InitView takes.
                            if (m_3dInterface.InitView((ulong)(long)TdWindowPtr, TdWindowWidth, TdWindowHeight))
                            {
                                //切换到指定场景
                                IntPtr intPtr = Marshal.StringToHGlobalAnsi(":1:1:0:");
                                unsafe
                                {
                                    // The fixed event string is sent with LanCode as its protocol
                                    // right after the view is created, before the first Run.
                                    m_3dInterface.SendEvent(LanCode, (sbyte*)intPtr);
                                }
                                Marshal.FreeHGlobal(intPtr);
                                State = TdState.Running;

                                m_FrameTime = DateTime.Now;
                                m_IsRunning = true;
                                break;
                            }

                            // On create failure the close event is raised on the window's thread,
                            // and the flags make the outer loop skip CloseView and go back to
                            // waiting.
                            State = TdState.CreateFail;

                            Current3dWindow.Dispatcher.Invoke(() =>
                            {
                                RaiseCloseTdWindowEvent();
                            });
                            isViewCreated = false;
                            isLooping = false;
                            break;

                        case TdState.Init:
                            break;

                        // Each pass first hands at most one finished crop to the engine, then
                        // makes one synchronous Run call on the window's dispatcher, so rendering
                        // proceeds at the pace the UI thread allows.
                        case TdState.Running:
                            if (m_IsRunning)
                            {
                                if (m_IsChooseLocalPicOk)
                                {
                                    m_IsChooseLocalPicOk = false;
                                    m_3dInterface.UsePhotoCropFinish();
                                }
                                else if (m_IsTakePhotoOk)
                                {
                                    m_IsTakePhotoOk = false;
                                    m_3dInterface.UseCameraPhotoCropFinish();
                                }

                                // When no window is set, the pass renders nothing but the loop
                                // keeps going and keeps watching State.
                                if (Current3dWindow != null)
                                {
                                    Current3dWindow.Dispatcher.Invoke(() =>
                                    {
                                        m_3dInterface.Run();
                                    });
                                }
                            }
                            else
                            {
                                // Backs off while the view is not marked as running, instead of
                                // spinning.
                                Thread.Sleep(50);
                            }
                            break;

                        // Set by the listener on protocol 20; leaving the loop here falls through
                        // to CloseView and Close3dOk below.
                        case TdState.StartCloseWindow:
                            isLooping = false;
                            break;

                        default:
                            break;
                    }
                }

                // After a create failure the view was never opened, so the close sequence below is
                // skipped and the loop returns to the top.
                if (!isViewCreated)
                {
                    continue;
                }

                // Normal end of a view: close it, record Close3dOk, then notify subscribers on the
                // window's thread.
                m_3dInterface.CloseView();
                State = TdState.Close3dOk;

                if (Current3dWindow != null)
                {
                    Current3dWindow.Dispatcher.Invoke(() =>
                     {
                         RaiseCloseTdWindowEvent();
                     });
                }
            }
        }

        /// <summary>
        /// Brings an existing scene window back to normal size and gives it focus; otherwise it
        /// creates and shows a new OfficeSceneContainer, and this method itself does not assign
        /// Current3dWindow.
        /// </summary>
        internal void Open3dWindow()
        {
            if (Current3dWindow != null)
            {
                Current3dWindow.WindowState = WindowState.Normal;
                Current3dWindow.Focus();
            }
            else
            {
                OfficeSceneContainer win = new OfficeSceneContainer();
                win.Show();
            }
        }

        /// <summary>
        /// Same as the parameterless overload but first stores the login payload that StartUpdate
        /// later sends as protocol 1001; a second call replaces the stored payload even when the
        /// window is already open.
        /// </summary>
        internal void Open3dWindow(string json)
        {
            loginJson = json;

            if (Current3dWindow != null)
            {
                Current3dWindow.WindowState = WindowState.Normal;
                Current3dWindow.Focus();
            }
            else
            {
                OfficeSceneContainer win = new OfficeSceneContainer();
                win.Show();
            }
        }

        /// <summary>
        /// Sends text in the system ANSI code page; the buffer lives only for the length of the
        /// SendEvent call.
        /// </summary>
        internal void SentMessage(int protocol, string msg)
        {
            unsafe
            {
                IntPtr ptrSRC = Marshal.StringToHGlobalAnsi(msg);
                m_3dInterface.SendEvent(protocol, (sbyte*)ptrSRC);
                Marshal.FreeHGlobal(ptrSRC);
            }
        }

        /// <summary>
        /// UTF-8 variant of SentMessage; the appended NUL terminates the string for the native
        /// side, and characters outside the ANSI code page keep their form, for example 'é' goes
        /// out as the two bytes C3 A9.
        /// </summary>
        internal void SentMessage1(int protocol, string msg)
        {
            unsafe
            {
                byte[] toUtf8 = Encoding.UTF8.GetBytes(msg + "\0");

                IntPtr ptrSRC = Marshal.AllocHGlobal(toUtf8.Length);
                Marshal.Copy(toUtf8, 0, ptrSRC, toUtf8.Length);
                m_3dInterface.SendEvent(protocol, (sbyte*)ptrSRC);
                Marshal.FreeHGlobal(ptrSRC);
            }
        }

        /// <summary>
        /// Sets the stop flag first so the worker sees it when it wakes. With a window open, this
        /// method only closes the window; with none, the thread may be blocked in WaitOne, so
        /// setting the event releases it to read the flag.
        /// </summary>
        internal void Stop3dThread()
        {
            m_IsStop3dThread = true;

            if (Current3dWindow != null)
            {
                Current3dWindow.Close();
            }
            else
            {
                TdThreadResetEvent.Set();
            }
        }

        /// <summary>
        /// Returns a NUL-terminated UTF-8 copy in unmanaged memory, which the caller must release
        /// with Marshal.FreeHGlobal; null, empty or whitespace-only input yields IntPtr.Zero. For
        /// "ab" it allocates 3 bytes: 61 62 00.
        /// </summary>
        public IntPtr MarshalManagedToNative(string str)
        {
            if (String.IsNullOrWhiteSpace(str))
            {
                return IntPtr.Zero;
            }
            var bytes = Encoding.UTF8.GetBytes(str);
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
            Marshal.WriteByte(buffer, bytes.Length, 0);
            return buffer;
        }

        /// <summary>
        /// Called only from the worker thread through the window's dispatcher, either after
        /// CloseView or after a failed InitView; it does nothing when no handler is set.
        /// </summary>
        private void RaiseCloseTdWindowEvent()
        {
            CloseTdWindowEvent?.Invoke();
        }

        internal delegate void CloseTdWindowEventHandler();

        /// <summary>
        /// A plain delegate field rather than an event, so any code in the assembly can assign,
        /// replace or invoke it.
        /// </summary>
        internal CloseTdWindowEventHandler CloseTdWindowEvent;

        /// <summary>
        /// The listener raises these static events with the payload, where there is one, passed as
        /// the sender and with null event args.
        /// </summary>
        public static event EventHandler IconGlitter;

        public static event EventHandler NotifyIconMsg;

        public static event EventHandler NotifyIconAudio;

        public static event EventHandler WindowScale;

        public static event EventHandler LoginState;

        public static event EventHandler LoginOut;

        public static event EventHandler SceneLoaded;

        public static event EventHandler VoiceState;

        public static event EventHandler ContactDetailCallback;

        public static event EventHandler ChatInfo;

        public static event EventHandler AddContact;

        public static event EventHandler DeleteContactInfo;

        public static event EventHandler AddDepartment;

        public static event EventHandler DeleteDepartment;

        public static event EventHandler SysInfo;

        public static event EventHandler CloseToMe;

        /// <summary>
        /// Dispatches engine events by protocol number and keeps the sound players and the last
        /// opened dialog windows between events.
        /// </summary>
        internal class MeetingSceneEventListener : twMeeting3DEventListener
        {
            /// <summary>
            /// Area key handed to OfficeAreas; the protocol 4006 payload replaces it before each
            /// new area window is built.
            /// </summary>
            private string areaFlag = "sWork";

            /// <summary>
            /// Kept in fields so a later off payload for protocol 300 or 301 can stop the player
            /// started earlier.
            /// </summary>
            System.Media.SoundPlayer audioPlayer;
            System.Media.SoundPlayer msgPlayer;

            Communication c;
            OfficeAreas oa;
            InfoContainer ic;

            /// <summary>
            /// Closes any existing Communication window before showing a fresh one, so c holds at
            /// most one.
            /// </summary>
            private void ViewCommunication()
            {
                if (c != null)
                {
                    c.Close();
                    c = null;
                }
                c = new Communication();
                c.Show();
            }

            /// <summary>
            /// Reads the protocol number once and routes it; several numbers share a helper, which
            /// reads the protocol again to pick its own branch. Numbers with empty cases, and any
            /// number not listed, are ignored.
            /// </summary>
            public override unsafe void OnEvent(twMeeting3DEvent e)
            {
                base.OnEvent(e);
                ushort protocol = e.GetPacketProtocol();
                switch (protocol)
                {
                    case 20:
                        // State is written through the application dispatcher; the worker's render
                        // loop sees StartCloseWindow on its next pass and closes the view.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            OfficeSceneManager.Instance.State = TdState.StartCloseWindow;
                        });
                        break;

                    case 101:
                        CameraPlugFlow(e);
                        break;

                    case 110:

                        break;

                    case 112:

                        break;

                    case 113:

                        break;

                    case 114:
                        SelectLocalImage114(e);
                        break;

                    case 115:
                        CameraImage115(e);
                        break;

                    case 300:
                    case 301:
                    case 302:
                    case 303:
                    case 305:
                    case 306:
                        ProtocolInfo(e);
                        break;

                    case 304:

                        break;

                    case 3999:
                        StartUpdate(e);
                        break;

                    case 4001:
                        // The login state arrives as ANSI text and is passed as the sender of
                        // LoginState.
                        string loginState = Marshal.PtrToStringAnsi((IntPtr)e.ReadString());

                        LoginState?.Invoke(loginState, null);
                        break;

                    case 4002:
                        // Logout and scene-loaded notices carry no payload.
                        LoginOut?.Invoke(null, null);
                        break;

                    case 4003:
                        SceneLoaded?.Invoke(null, null);
                        break;

                    case 4004:
                    case 4005:
                        VoiceCallInfo(e);
                        break;

                    case 4006:
                    case 4007:
                    case 4008:
                    case 4009:
                    case 4010:
                        WorkAreaInfo(e);
                        break;

                    case 4011:
                        AccessOfficeInfo(e);
                        break;

                    case 4019:
                        CancelAccessOffice(e);
                        break;

                    case 4012:
                    case 4013:
                    case 4014:
                    case 4015:
                    case 4016:
                    case 4017:
                    case 4018:
                    case 4020:
                    case 4021:
                    case 4022:
                    case 4023:
                    case 4024:
                    case 4025:
                    case 4026:
                        ContactsInfo(e);
                        break;

                    case 4027:
                        SystemMessages(e);
                        break;

                    case 4028:
                        // A non-empty payload is forwarded to EventExpress and the Communication
                        // window is made visible; an empty payload does nothing.
                        string info = Marshal.PtrToStringAnsi((IntPtr)e.ReadString());
                        if (!string.IsNullOrEmpty(info))
                        {
                            EventExpress.Instance.SendMsgInvoke(info);

                            Communication.Instance.ToVisible();
                        }
                        break;

                    case 4029:
                        break;

                    case 4030:
                        break;

                    case 4031:
                        string url = Marshal.PtrToStringAnsi((IntPtr)e.ReadString());
                        Uri webUri;
                        // Only absolute http or https addresses are opened with the default shell
                        // handler; anything else, such as a file path or a relative link, is
                        // dropped without notice, and launch errors are logged under 4031.
                        if (!string.IsNullOrEmpty(url)
                            && Uri.TryCreate(url, UriKind.Absolute, out webUri)
                            && (webUri.Scheme == Uri.UriSchemeHttp || webUri.Scheme == Uri.UriSchemeHttps))
                        {
                            try
                            {
                                System.Diagnostics.Process.Start(webUri.AbsoluteUri);
                            }
                            catch (Exception er)
                            {
                                LogHelper.WriteErrorLog("4031", er);
                            }
                        }

                        break;

                    case 4032:
                        break;

                    case 4033:
                        string str = Marshal.PtrToStringAnsi((IntPtr)e.ReadString());
                        if (!string.IsNullOrEmpty(str))
                        {
                            // The non-empty ANSI text is passed as the sender of CloseToMe.
                            CloseToMe?.Invoke(str, null);
                        }
                        break;

                    default:
                        break;
                }
            }

            /// <summary>
            /// Creates a new player on each call, with the path under Resources\Medias relative to
            /// the working directory; when loop is set, PlayLooping follows the first Play call.
            /// </summary>
            private void PlaySound(string s, bool loop = false, bool stop = false)
            {
                System.Media.SoundPlayer player = new System.Media.SoundPlayer();
                player.SoundLocation = @"Resources\Medias\" + s;
                player.LoadAsync();
                player.Play();
                if (loop)
                {
                    player.PlayLooping();
                }
            }

            /// <summary>
            /// Runs the update check that gates login. An empty payload sends nothing; an accepted
            /// update launches the updater and exits with code 1; a declined forced update also
            /// exits; every other path ends by sending the stored login JSON as protocol 1001.
            /// </summary>
            private unsafe void StartUpdate(twMeeting3DEvent e)
            {
                string _updateInfo = string.Empty;
                _updateInfo = Marshal.PtrToStringAnsi((IntPtr)e.ReadString());

                if (!string.IsNullOrEmpty(_updateInfo))
                {
                    UpdateInfo updateInfo = JsonConvert.DeserializeObject<UpdateInfo>(_updateInfo);

                    // A declined optional update falls through to the login message, just as when
                    // no update is reported.
                    if (updateInfo.IsUpDate == true)
                    {
                        if (InfoBox.Show("检测到软件有最新版本，为保证最佳体验需要更新。", "程序更新", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            try
                            {
                                string url = updateInfo.FileUri;
                                // The updater receives one space-separated argument string: the
                                // file address, its MD5 value and a fixed address, in that order.
                                url = url + " " + updateInfo.FileMD5 + " " + "https://www.vendor.example/a/yidongzhongduan/";
                                System.Diagnostics.Process.Start(Utility.UpdateApp, url);
                            }
                            catch (Exception er)
                            {
                                LogHelper.WriteErrorLog("3999", er);
                            }

                            // Shutdown follows even when starting the updater failed, since the
                            // catch only logs.
                            Application.Current.Shutdown(1);
                            return;
                        }
                        else
                        {
                            if (updateInfo.IsCoerceUpDate == true)
                            {
                                Application.Current.Shutdown(1);
                                return;
                            }
                        }
                    }

                    OfficeSceneManager.Instance.SentMessage(1001, OfficeSceneManager.Instance.loginJson);
                }
            }

            //本地图片
            /// <summary>
            /// 本地图片
            /// </summary>
            /// <param name="e"></param>
            private unsafe void SelectLocalImage114(twMeeting3DEvent e)
            {
                // The flag is set before any dialog opens and cleared at the end, so a second 114
                // event that arrives meanwhile is dropped, not queued.
                if (OfficeSceneManager.Instance.EditImage == false)
                {
                    OfficeSceneManager.Instance.EditImage = true;
                    IntPtr rPoint = (IntPtr)e.ReadString();
                    string str = Marshal.PtrToStringAnsi(rPoint);

                    // Payload fields are colon-separated and index 0 is ignored: for
                    // "x:0:800:600:a.png:.png" the head flag is "0", the size is 800 by 600, the
                    // file is a.png and the format is .png. Parsing stops at the first bad or
                    // missing field, so earlier fields keep their parsed values and later ones
                    // keep the defaults.
                    string[] info = str.Split(':');

                    int ss = 1920;
                    int tt = 1080;
                    string imageName = string.Empty;
                    string _isHead = "1";
                    string _format = ".jpg";
                    try
                    {
                        _isHead = info[1];
                        ss = int.Parse(info[2]);
                        tt = int.Parse(info[3]);
                        imageName = info[4];
                        _format = info[5];
                    }
                    catch (Exception er)
                    {
                        LogHelper.WriteErrorLog("114", er);
                    }

                    Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                    dlg.Filter = "Image|*.jpg;*.png";
                    dlg.Multiselect = false;

                    // If the file dialog is cancelled, or the format is neither .jpg nor .png,
                    // m_IsChooseLocalPicOk stays unset and the engine is not told that a crop
                    // finished.
                    if (dlg.ShowDialog() == true)
                    {
                        if (_format == ".jpg")
                        {
                            // JPEG picks go to ImagePreview and PNG picks to ImageClip; each gets
                            // the chosen file, the target path under the roaming media folder, the
                            // head flag and the size.
                            ImagePreview pt = new ImagePreview(dlg.FileName, System.IO.Path.Combine(Utility.RoamingMediaDir, imageName), _isHead, ss, tt);
                            if (pt.ShowDialog() == true)
                            {
                                // The render loop picks this flag up on its next pass and calls
                                // UsePhotoCropFinish.
                                OfficeSceneManager.Instance.m_IsChooseLocalPicOk = true;
                            }
                        }
                        else if (_format == ".png")
                        {
                            // Only square sizes above 1080 are clamped: 2000 by 2000 becomes 1080
                            // by 1080, while 2000 by 1500 passes unchanged.
                            if (ss == tt && ss > 1080)
                            {
                                ss = 1080;
                                tt = 1080;
                            }

                            ImageClip pt = new ImageClip(dlg.FileName, System.IO.Path.Combine(Utility.RoamingMediaDir, imageName), _isHead, ss, tt);
                            if (pt.ShowDialog() == true)
                            {
                                OfficeSceneManager.Instance.m_IsChooseLocalPicOk = true;
                            }
                        }
                    }

                    OfficeSceneManager.Instance.EditImage = false;
                }
            }

            //拍摄照片
            /// <summary>
            /// 拍摄照片
            /// </summary>
            /// <param name="e"></param>
            private unsafe void CameraImage115(twMeeting3DEvent e)
            {
                IntPtr rPoint = (IntPtr)e.ReadString();
                string str = Marshal.PtrToStringAnsi(rPoint);

                // Uses the same colon layout as protocol 114; CameraPreview gets the path built
                // from the field at index 4, and if parsing fails before that field the name stays
                // empty, so Path.Combine yields the media directory itself.
                string[] info = str.Split(':');

                int ss = 1920;
                int tt = 1080;
                string _cropImage = string.Empty;
                string _name = string.Empty;
                try
                {
                    _name = info[1];
                    ss = int.Parse(info[2]);
                    tt = int.Parse(info[3]);
                    _cropImage = info[4];
                }
                catch (Exception er)
                {
                    LogHelper.WriteErrorLog("115", er);
                }

                CameraPreview pt = new CameraPreview(System.IO.Path.Combine(Utility.RoamingMediaDir, _cropImage));
                if (pt.ShowDialog() == true)
                {
                    // A confirmed capture is reported to the engine later, when the render loop
                    // calls UseCameraPhotoCropFinish.
                    OfficeSceneManager.Instance.m_IsTakePhotoOk = true;
                }
            }

            /// <summary>
            /// 摄像头播放
            /// </summary>
            /// <param name="e"></param>
            private unsafe void CameraPlugFlow(twMeeting3DEvent e)
            {
                // The ANSI payload is passed back to StartLiveShow unchanged along with the chosen
                // camera name; cancelling the picker calls ExitLiveShow instead. Both native
                // strings are freed right after StartLiveShow returns.
                IntPtr rPoint = (IntPtr)e.ReadString();
                string replyUrl = Marshal.PtrToStringAnsi(rPoint);

                CameraSelection cBox = new CameraSelection();

                if (cBox.ShowDialog() == true)
                {
                    IntPtr nameIntPtr = Marshal.StringToHGlobalAnsi(cBox.CameraName);
                    IntPtr replyIntPtr = Marshal.StringToHGlobalAnsi(replyUrl);

                    OfficeSceneManager.Instance.m_3dInterface.StartLiveShow((sbyte*)nameIntPtr, (sbyte*)replyIntPtr);
                    Marshal.FreeHGlobal(nameIntPtr);
                    Marshal.FreeHGlobal(replyIntPtr);
                }
                else
                {
                    OfficeSceneManager.Instance.m_3dInterface.ExitLiveShow();
                }
            }

            private unsafe void ProtocolInfo(twMeeting3DEvent e)
            {
                IntPtr kPoint = (IntPtr)e.ReadString();
                string prostr = Marshal.PtrToStringAnsi(kPoint);
                // Only the exact text "true" counts as on; "True", an empty string or any other
                // value means off.
                bool isOpen = prostr == "true";

                switch (e.GetPacketProtocol())
                {
                    case 300://打开声音
                        if (isOpen)
                        {
                            // Protocol 300 loops its sound until a later off message stops it; 301
                            // plays the message sound once.
                            audioPlayer = new System.Media.SoundPlayer();
                            audioPlayer.SoundLocation = @"Resources\Medias\Audio.wav";
                            audioPlayer.LoadAsync();
                            audioPlayer.Play();
                            audioPlayer.PlayLooping();
                        }
                        else
                        {
                            if (audioPlayer != null)
                            {
                                audioPlayer.Stop();
                            }
                        }
                        break;

                    case 301://打开声音
                        if (isOpen)
                        {
                            msgPlayer = new System.Media.SoundPlayer();
                            msgPlayer.SoundLocation = @"Resources\Medias\msg.wav";
                            msgPlayer.LoadAsync();
                            msgPlayer.Play();
                        }
                        else
                        {
                            if (msgPlayer != null)
                            {
                                msgPlayer.Stop();
                            }
                        }
                        break;

                    case 302://关闭mayday声音
                        NotifyIconAudio?.Invoke(null, null);
                        break;

                    case 303://关闭消息声音
                        NotifyIconMsg?.Invoke(null, null);

                        break;

                    case 304:

                        break;

                    case 305://托盘闪烁
                        IconGlitter?.Invoke(null, null);
                        break;

                    case 306://放大和还原
                        // The on/off flag is passed, boxed, as the sender of WindowScale.
                        WindowScale?.Invoke(isOpen, null);
                        break;
                }
            }

            private unsafe void SystemMessages(twMeeting3DEvent e)
            {
                string info = string.Empty;
                IntPtr rPoint = (IntPtr)e.ReadString();
                // Decoded with the UTF-8 reinterpretation helper; parse or database errors are
                // logged under 4027, and in that case the event is not raised.
                info = GetUtf8ObjString(rPoint);

                if (!string.IsNullOrEmpty(info))
                {
                    try
                    {
                        SysMsg sysMsg = JsonConvert.DeserializeObject<SysMsg>(info);

                        // Fully qualified because SysInfo is also the name of this class's static
                        // event; the using block disposes the store right after the insert.
                        using (HomeWorking.Universals.DBQuery.SysInfo sys = new HomeWorking.Universals.DBQuery.SysInfo())
                        {
                            sys.InsertMsg(sysMsg);
                        }
                        SysInfo?.Invoke(sysMsg, null);
                    }
                    catch (Exception er)
                    {
                        LogHelper.WriteErrorLog("4027", er);
                    }
                }
            }

            private unsafe void VoiceCallInfo(twMeeting3DEvent e)
            {
                string info = string.Empty;
                IntPtr rPoint = (IntPtr)e.ReadString();

                switch (e.GetPacketProtocol())
                {
                    case 4004:
                        // An active call blocks a new one before the payload is decoded, so no
                        // call window is built.
                        if (Utility.IsSpeaking)
                        {
                            InfoBox.Show("请先关闭当前通话再呼叫");
                            return;
                        }

                        info = GetUtf8ObjString(rPoint);
                        if (!string.IsNullOrEmpty(info))
                        {
                            VoiceInfo vi = JsonConvert.DeserializeObject<VoiceInfo>(info);
                            VoiceCall vc = new VoiceCall(vi);
                            vc.Show();
                        }
                        break;

                    case 4005:
                        // State updates arrive as ANSI text, unlike the UTF-8 call details of
                        // 4004.
                        info = Marshal.PtrToStringAnsi(rPoint);
                        EventExpress.Instance.VoiceStateInvoke(info);
                        break;

                    default:
                        break;
                }
            }

            private unsafe void ContactsInfo(twMeeting3DEvent e)
            {
                // The payload pointer is read once up front, and each branch decodes it as UTF-8
                // or ANSI depending on what its data needs.
                IntPtr i = (IntPtr)e.ReadString();
                string info = string.Empty;

                ushort protocol = e.GetPacketProtocol();

                switch (protocol)
                {
                    case 4012:
                        Communication.Instance.ToVisible();
                        break;

                    case 4013://Departments
                        // List payloads replace the whole GlobalData list rather than merging into
                        // it.
                        info = GetUtf8String(i);
                        if (!string.IsNullOrEmpty(info))
                        {
                            GlobalData.Departments = JsonConvert.DeserializeObject<List<DepartmentInfo>>(info);
                        }

                        break;

                    case 4014://Contacts
                        info = GetUtf8String(i);

                        if (!string.IsNullOrEmpty(info))
                        {
                            GlobalData.AllContact = JsonConvert.DeserializeObject<List<ContactInfo>>(info);
                        }
                        Communication.Instance.ToVisible();
                        break;

                    case 4015://联系人信息
                        info = GetUtf8ObjString(i);
                        if (!string.IsNullOrEmpty(info))
                        {
                            ContactDetailInfo ctc = JsonConvert.DeserializeObject<ContactDetailInfo>(info);

                            if (ctc != null)
                            {
                                ContactDetailCallback?.Invoke(ctc, null);
                            }
                        }
                        break;

                    case 4016://聊天
                        info = GetUtf8ObjString(i);

                        if (!string.IsNullOrEmpty(info))
                        {
                            try
                            {
                                ChatMsg chatInfo = JsonConvert.DeserializeObject<ChatMsg>(info);
                                if (chatInfo != null)
                                {
                                    // Incoming messages are stamped with type 1 before they are
                                    // stored.
                                    chatInfo.MsgType = "1";
                                    using MicroMsg microMsg = new MicroMsg(chatInfo.UserID);
                                    ChatMsg lastMsg = microMsg.GetLatestChatMsg();

                                    // When the sender's store already holds a message and
                                    // NeedPrintDataTime approves its send time, a type 3 "Print
                                    // Time" marker with the current local time is inserted before
                                    // the new message. The first message from a sender gets no
                                    // marker.
                                    if (lastMsg != null && Utility.NeedPrintDataTime(lastMsg.SendTime))
                                    {
                                        ChatMsg t = new ChatMsg
                                        {
                                            UserID = GlobalData.UserID,
                                            SendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                            Msg = "Print Time",
                                            MsgType = "3"
                                        };

                                        microMsg.InsertMsg(t);
                                    }

                                    // The store opened by the using declaration is disposed when
                                    // the enclosing if block ends, after the event has been
                                    // raised.
                                    microMsg.InsertMsg(chatInfo);

                                    ChatInfo?.Invoke(chatInfo, null);
                                }
                            }
                            catch (Exception er)
                            {
                                LogHelper.WriteErrorLog("4016", er);
                            }
                        }
                        break;

                    case 4017://更新
                        info = GetUtf8ObjString(i);

                        if (!string.IsNullOrEmpty(info))
                        {
                            ContactInfo re = JsonConvert.DeserializeObject<ContactInfo>(info);

                            if (re != null)
                            {
                                // Shared data is updated before the view model here, while 4020
                                // updates the view model first.
                                GlobalData.UpdataContact(re);
                                ContactInfoViewModel.Instance.UpdateContact(re);
                            }
                        }
                        break;

                    case 4018://查看人员信息
                        string str = Marshal.PtrToStringAnsi(i);
                        if (!string.IsNullOrEmpty(str))
                        {
                            // Reads the keys sNetPicPath and sLocalPicPath; ShowDialog blocks this
                            // handler until the avatar view closes.
                            JObject jObject = JsonConvert.DeserializeObject<JObject>(str);
                            AvatarView av = new AvatarView(jObject["sNetPicPath"].ToString(), jObject["sLocalPicPath"].ToString());
                            av.ShowDialog();
                        }
                        break;

                    case 4019:
                        break;

                    case 4020://联系人上下线状态
                        info = GetUtf8ObjString(i);

                        if (!string.IsNullOrEmpty(info))
                        {
                            ContactInfo re = JsonConvert.DeserializeObject<ContactInfo>(info);

                            if (re != null)
                            {
                                ContactInfoViewModel.Instance.UpdateContactOnlineState(re);
                                GlobalData.UpdataContactOnlineState(re);
                            }
                        }
                        break;

                    case 4021:
                        info = GetUtf8ObjString(i);

                        if (!string.IsNullOrEmpty(info))
                        {
                            DepartmentInfo re = JsonConvert.DeserializeObject<DepartmentInfo>(info);

                            if (re != null)
                            {
                                ContactInfoViewModel.Instance.AddDepartment(re);
                            }
                        }
                        break;

                    case 4022:
                        info = GetUtf8ObjString(i);

                        if (!string.IsNullOrEmpty(info))
                        {
                            DepartmentInfo re = JsonConvert.DeserializeObject<DepartmentInfo>(info);

                            if (re != null)
                            {
                                ContactInfoViewModel.Instance.UpdateDepartment(re);
                            }
                        }
                        break;

                    case 4023:
                        info = GetUtf8ObjString(i);

                        if (!string.IsNullOrEmpty(info))
                        {
                            ContactDepartmentInfo cd = JsonConvert.DeserializeObject<ContactDepartmentInfo>(info);

                            if (cd != null)
                            {
                                ContactInfoViewModel.Instance.UpdateContactDepartmentInfo(cd);
                            }
                        }
                        break;

                    case 4024:
                        info = Marshal.PtrToStringAnsi(i);
                        if (!string.IsNullOrEmpty(info))
                        {
                            // The ANSI department key is passed as the sender of DeleteDepartment;
                            // an empty payload raises nothing.
                            DeleteDepartment?.Invoke(info, null);
                        }

                        break;

                    case 4025://添加联系人信息
                        info = GetUtf8ObjString(i);
                        if (!string.IsNullOrEmpty(info))
                        {
                            ContactInfo con = JsonConvert.DeserializeObject<ContactInfo>(info);
                            if (con != null)
                            {
                                ContactInfoViewModel.Instance.AddContactInfo(con);
                            }
                        }
                        break;

                    case 4026:
                        IntPtr deletePtr = (IntPtr)e.ReadString();
                        string deleteInfo = Marshal.PtrToStringAnsi(deletePtr);
                        // The deletion notice is raised even for an empty payload, unlike 4024.
                        DeleteContactInfo?.Invoke(deleteInfo, null);
                        break;

                    default:
                        break;
                }
            }

            private unsafe void WorkAreaInfo(twMeeting3DEvent e)
            {
                string info = string.Empty;
                IntPtr rPoint = (IntPtr)e.ReadString();
                ushort protocol = e.GetPacketProtocol();

                switch (protocol)
                {
                    case 4006:
                        // The area key is stored before ViewOfficeArea runs, so the new window is
                        // built with it.
                        areaFlag = Marshal.PtrToStringAnsi(rPoint);
                        ViewOfficeArea();
                        break;

                    case 4007:
                        info = GetUtf8String(rPoint);

                        if (!string.IsNullOrEmpty(info))
                        {
                            GlobalData.AreaInfos = JsonConvert.DeserializeObject<List<AreaInfo>>(info);
                        }

                        break;

                    case 4008:
                        info = GetUtf8String(rPoint);
                        if (!string.IsNullOrEmpty(info))
                        {
                            GlobalData.MeetingAreaInfos = JsonConvert.DeserializeObject<List<AreaInfo>>(info);
                        }

                        break;

                    case 4009:
                        info = GetUtf8ObjString(rPoint);
                        JObject jObject = new JObject();
                        jObject = JsonConvert.DeserializeObject<JObject>(info);
                        // Only sUserID is taken from this object; it becomes GlobalData.UserID,
                        // which stamps the time markers stored for chats under 4016.
                        string userID = jObject["sUserID"].ToString();
                        GlobalData.UserID = userID;
                        break;

                    case 4010:
                        string location = Marshal.PtrToStringAnsi(rPoint);
                        // The ANSI location is stored globally and pushed to the area view model.
                        GlobalData.CurrentLocation = location;
                        AreaInfoViewModel.Instance.UpdateMyLocation(location);
                        break;

                    default:
                        break;
                }
            }

            /// <summary>
            /// Shows one access request box per request inside a shared InfoContainer that is
            /// created on first use. A box is added only when SelectBox returns null for the
            /// request, and errors are logged under 4011.
            /// </summary>
            private unsafe void AccessOfficeInfo(twMeeting3DEvent e)
            {
                string info = string.Empty;
                IntPtr rPoint = (IntPtr)e.ReadString();

                info = GetUtf8ObjString(rPoint);

                if (!string.IsNullOrEmpty(info))
                {
                    try
                    {
                        AccessInfo ai = JsonConvert.DeserializeObject<AccessInfo>(info);

                        if (ai != null)
                        {
                            if (ic == null)
                            {
                                ic = new InfoContainer();
                                ic.Show();
                            }

                            if (ic.SelectBox(ai) == null)
                            {
                                AccessOfficeBox aob = new AccessOfficeBox(ai);

                                // The box is tagged with the requester's user id.
                                aob.Uid = ai.UserId;

                                // When a box closes, CheckClose is given a callback that clears
                                // this listener's ic field, so the next 4011 event builds a new
                                // container and 4019 events are ignored until then.
                                aob.InfoClose += (object sender, EventArgs args) =>
                                {
                                    ic.CheckClose(() =>
                                    {
                                        ic = null;
                                    });
                                };

                                if (ic != null)
                                {
                                    ic.AddInfoBox(aob);
                                }
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        LogHelper.WriteErrorLog("4011", er);
                    }
                }
            }

            /// <summary>
            /// Cancellation is forwarded only while a container exists; the ANSI payload goes to
            /// CancelBox unchanged.
            /// </summary>
            private unsafe void CancelAccessOffice(twMeeting3DEvent e)
            {
                string info = string.Empty;
                info = Marshal.PtrToStringAnsi((IntPtr)e.ReadString());

                if (!string.IsNullOrEmpty(info) && ic != null)
                {
                    ic.CancelBox(info);
                }
            }

            /// <summary>
            /// Replaces any open area window with a new one built from the current areaFlag.
            /// </summary>
            private void ViewOfficeArea()
            {
                if (oa != null)
                {
                    oa.Close();
                    oa = null;
                }
                oa = new OfficeAreas(areaFlag);
                oa.Show();
            }

            /// <summary>
            /// Native code hands over UTF-8 bytes, but PtrToStringUni reads them as UTF-16 units up
            /// to a zero unit; Encoding.Unicode turns those units back into the same bytes, which
            /// are then decoded as UTF-8. With an odd byte count, the zero terminator shares a unit
            /// with the last character. For bytes 7B 61 7D 00 the units are 0x617B and 0x007D,
            /// giving "{a}" plus a NUL and any bytes after it, which the trim cuts back to "{a}".
            /// </summary>
            private string GetUtf8ObjString(IntPtr ptr)
            {
                string result = string.Empty;

                try
                {
                    string unicodeStr = Marshal.PtrToStringUni(ptr);

                    byte[] byt = Encoding.Unicode.GetBytes(unicodeStr);

                    result = Encoding.UTF8.GetString(byt);

                    if (result.Contains("\0"))
                    {
                        result = result.Substring(0, result.IndexOf('\0'));
                    }
                }
                catch (Exception er)
                {
                    // On failure the error is logged and an empty string is returned, which most
                    // callers treat as no data.
                    LogHelper.WriteErrorLog("GetUtf8ObjString", er);
                }

                return result;
            }

            /// <summary>
            /// Reads ANSI text; encoding to UTF-8 and decoding back gives the same text for
            /// ordinary strings. If a NUL is present, the result is cut just after the first
            /// closing brace, and with no brace IndexOf gives -1, so the result becomes empty. Any
            /// exception is swallowed and yields an empty string.
            /// </summary>
            private string GetUtf8ObjString001(IntPtr ptr)
            {
                string result = string.Empty;

                try
                {
                    string ansiStr = Marshal.PtrToStringAnsi(ptr);

                    byte[] byt = Encoding.UTF8.GetBytes(ansiStr);

                    result = Encoding.UTF8.GetString(byt);

                    if (result.Contains("\0"))
                    {
                        result = result.Substring(0, result.IndexOf("}") + 1);
                    }
                }
                catch
                {
                }

                return result;
            }

            /// <summary>
            /// The ANSI text is first parsed as a ChatMsg only as a gate: if parsing throws, the
            /// empty catch returns an empty string. Otherwise the buffer is decoded the same way as
            /// in GetUtf8ObjString, without logging.
            /// </summary>
            private string GetUtf8ObjString002(IntPtr ptr)
            {
                string result = string.Empty;

                try
                {
                    string ansiStr = Marshal.PtrToStringAnsi(ptr);
                    ChatMsg msg = JsonConvert.DeserializeObject<ChatMsg>(ansiStr);

                    string unicodeStr = Marshal.PtrToStringUni(ptr);

                    byte[] byt = Encoding.Unicode.GetBytes(unicodeStr);

                    result = Encoding.UTF8.GetString(byt);

                    if (result.Contains("\0"))
                    {
                        result = result.Substring(0, result.IndexOf('\0'));
                    }
                }
                catch
                {
                }

                return result;
            }

            /// <summary>
            /// Same UTF-16 to UTF-8 reinterpretation and NUL trim as GetUtf8ObjString, logged under
            /// its own name; the list payloads of 4013, 4014, 4007 and 4008 are decoded through it.
            /// </summary>
            private string GetUtf8String(IntPtr ptr)
            {
                string result = string.Empty;

                try
                {
                    string unicodeStr = Marshal.PtrToStringUni(ptr);

                    byte[] byt = Encoding.Unicode.GetBytes(unicodeStr);

                    result = Encoding.UTF8.GetString(byt);

                    if (result.Contains("\0"))
                    {
                        result = result.Substring(0, result.IndexOf('\0'));
                    }
                }
                catch (Exception er)
                {
                    LogHelper.WriteErrorLog("GetUtf8String", er);
                }

                return result;
            }
        }
    }
}
