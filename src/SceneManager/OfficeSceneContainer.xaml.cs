/*
 * Hosts a 3D scene inside a WPF window and links the window to the shared OfficeSceneManager
 * instance, whose State and m_3dInterface every handler consults. The constructor starts the scene
 * thread. Loaded then writes the window handle to temp_hwnd.txt and shows a Loading overlay. If
 * the state is Stop, Loaded also hands the handle and client size to the manager and sets
 * TdThreadResetEvent. Mouse, keyboard, text, resize and activation handlers forward to
 * m_3dInterface only while the state is Running, and SceneLoaded removes the overlay. A tray icon,
 * flashed by a timer on message or audio events, brings the window back, and session lock and
 * power events report a screen on/off value to the manager.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using HomeWorking.Universals;
using HomeWorking.Views.Windows;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Windows.Threading;
using System.IO;

namespace HomeWorking.SceneManager
{
    public partial class OfficeSceneContainer : Window
    {
        /// <summary>
        /// Taken from OfficeSceneManager.Instance in the constructor; handlers read its State
        /// before each call into m_3dInterface.
        /// </summary>
        private OfficeSceneManager SceneManager;
        /// <summary>
        /// When true, Loaded skips setting TdThreadResetEvent after handing over the handle and
        /// size.
        /// </summary>
        private bool m_IsChangingWindow = false;

        /// <summary>
        /// Width over height that the window is held to. At 16/9 ≈ 1.778, a window dragged to 1600
        /// wide is pulled to 900 high.
        /// </summary>
        private double m_InnerAspectRatio = 16.0 / 9.0;

        /// <summary>
        /// Windows sends this message once, when a move or resize drag ends, so WinProc snaps the
        /// size a single time per drag instead of on every step.
        /// </summary>
        public const int WM_EXITSIZEMOVE = 0x0232;

        /// <summary>
        /// Size recorded after the last snap. WinProc compares the current Height with m_LastHeight
        /// to tell whether the drag changed the height or the width.
        /// </summary>
        private double m_LastHeight = 0;
        private double m_LastWidth = 0;

        private bool isSceneRunnig;

        /// <summary>
        /// Client size of gridMain in whole units, filled by GetSize and passed to ResizeView and
        /// to TdWindowWidth/TdWindowHeight.
        /// </summary>
        int surfWidth;
        int surfHeight;
        bool scale;

        /// <summary>
        /// Loading overlay, shown from Loaded until SceneLoaded. SizeChanged keeps it over the
        /// window.
        /// </summary>
        Loading l;
        /// <summary>
        /// Set on right-button down while Running, and cleared on right-button up, mouse enter and
        /// mouse leave.
        /// </summary>
        private bool IsRevolve { get; set; }

        private System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Once started, ticks every 0.25 s to alternate the tray icon between icoUrl0 and icoUrl1.
        /// It is stopped by a left click on the icon and when the window closes.
        /// </summary>
        private DispatcherTimer icoTimer = new DispatcherTimer();
        /// <summary>
        /// These are relative paths, so System.Drawing.Icon resolves them against the process's
        /// current directory. icoUrl is the resting icon restored on click, and icoUrl1 is swapped
        /// by the audio and message events.
        /// </summary>
        private string icoUrl0 = "Resources\\Icons\\AppIcon.ico";
        private string icoUrl1 = "Resources\\Icons\\msg_48.ico";
        private string icoUrl = "Resources\\Icons\\AppIcon.ico";
        /// <summary>
        /// Tick counter for the flash. Odd counts show icoUrl0 and even counts show icoUrl1, and it
        /// wraps to 0 at 1000.
        /// </summary>
        public int i = 0;
        /// <summary>
        /// Set by NotifyIconMsg, and cleared by NotifyIconAudio and by a left click on the tray
        /// icon.
        /// </summary>
        bool isMsg = false;

        /// <summary>
        /// SceneManager must be assigned before InitializeOfficeSceneContainer, which subscribes to
        /// its CloseTdWindowEvent and registers this window as Current3dWindow. LoginOut and
        /// SceneLoaded are static events, so they keep this instance referenced.
        /// </summary>
        public OfficeSceneContainer()
        {
            InitializeComponent();

            this.WindowState = System.Windows.WindowState.Maximized;
            SceneManager = OfficeSceneManager.Instance;
            // Started before the window has a handle; Loaded supplies the handle and size
            // afterwards.
            SceneManager.StartMeetingSceneThread();

            InitializeOfficeSceneContainer();

            OfficeSceneManager.LoginOut += OfficeSceneManager_LoginOut;
            OfficeSceneManager.SceneLoaded += OfficeSceneManager_SceneLoaded;
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
        }

        /// <summary>
        /// Suspend reports 0 and Resume reports 1. Other modes, such as StatusChange, send nothing.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    SendScreenState(1);
                    break;
                case PowerModes.Suspend:
                    SendScreenState(0);
                    break;
            }
        }

        /// <summary>
        /// Lock sends 0 and unlock sends 1, the same values the power handler uses. The scene
        /// therefore gets one on/off signal from both sources, and other switch reasons send
        /// nothing.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                SendScreenState(0);
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                SendScreenState(1);
            }
        }

        /// <summary>
        /// Sends message id 1000 with the state as decimal text, for example "0" or "1".
        /// </summary>
        private void SendScreenState(int state)
        {
            SceneManager.SentMessage(1000, state.ToString());
        }

        /// <summary>
        /// Undoes the NoResize set in Loaded so the user can resize once the scene is ready, then
        /// closes the overlay if one was created.
        /// </summary>
        private void OfficeSceneManager_SceneLoaded(object sender, EventArgs e)
        {
            ResizeMode = System.Windows.ResizeMode.CanResize;
            if (l != null)
            {
                l.Close();
            }
        }

        /// <summary>
        /// Restarts the application by shutting it down and launching the same executable.
        /// Application.Shutdown only begins the shutdown, so Process.Start still runs.
        /// </summary>
        private void OfficeSceneManager_LoginOut(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
            Process.Start(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// 初始化3D会场窗口
        /// </summary>
        public void InitializeOfficeSceneContainer()
        {
            // Each call attaches every handler again. The CloseTdWindowEvent subscription is
            // removed before it is added, so that one stays single.
            this.SourceInitialized += OfficeSceneContainer_SourceInitialized;
            this.Loaded += OfficeSceneContainer_Loaded;
            this.Closing += OfficeSceneContainer_Closing;
            this.Activated += OfficeSceneContainer_Activated;
            this.Deactivated += OfficeSceneContainer_Deactivated;
            this.SizeChanged += OfficeSceneContainer_SizeChanged;
            this.PreviewKeyDown += OfficeSceneContainer_PreviewKeyDown;
            this.PreviewKeyUp += OfficeSceneContainer_PreviewKeyUp;
            this.PreviewMouseLeftButtonDown += OfficeSceneContainer_PreviewMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp += OfficeSceneContainer_PreviewMouseLeftButtonUp;
            this.PreviewMouseRightButtonDown += OfficeSceneContainer_PreviewMouseRightButtonDown;
            this.PreviewMouseRightButtonUp += OfficeSceneContainer_PreviewMouseRightButtonUp;
            this.PreviewMouseWheel += OfficeSceneContainer_PreviewMouseWheel;
            this.PreviewMouseMove += OfficeSceneContainer_PreviewMouseMove;
            this.PreviewTextInput += OfficeSceneContainer_PreviewTextInput;
            this.MouseLeave += OfficeSceneContainer_MouseLeave;
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(OfficeSceneContainer_MouseEnter);
            this.Closed += OfficeSceneContainer_Closed;

            SceneManager.CloseTdWindowEvent -= CloseTdWindow;
            SceneManager.CloseTdWindowEvent += CloseTdWindow;
            // Lets the manager reach this window; OfficeSceneContainer_Closed sets it back to
            // null.
            SceneManager.Current3dWindow = this;

            // Records whether a scene was already running when the window was created.
            if (SceneManager.State == TdState.Running)
            {
                isSceneRunnig = true;
            }
        }

        /// <summary>
        /// Runs after the window has closed, whichever path closed it. Unless Utility.isLogout is
        /// set, the process ends here with exit code 1, so code after Close on the non-logout path
        /// does not continue.
        /// </summary>
        private void OfficeSceneContainer_Closed(object sender, EventArgs e)
        {
            icoTimer.Stop();
            notifyIcon.Dispose();
            SceneManager.Current3dWindow = null;
            // The window is already closed, so only the scene is stopped; Close would throw here.
            SceneManager.State = TdState.StartCloseWindow;
            SceneManager.m_3dInterface.CloseView();

            if (!Utility.isLogout)
            {
                Environment.Exit(1);
            }
        }

        void OfficeSceneContainer_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsRevolve = false;
        }

        /// <summary>
        /// A button released outside the window does not reach the preview handlers. Any held
        /// button is therefore released in the scene at the exit point, so a drag cannot stay
        /// stuck.
        /// </summary>
        void OfficeSceneContainer_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                System.Windows.Point p = e.GetPosition(gridMain);
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    SceneManager.m_3dInterface.OnMouseLeftUp((int)p.X, (int)p.Y);
                }
                if (Mouse.RightButton == MouseButtonState.Pressed)
                {
                    SceneManager.m_3dInterface.OnMouseRightUp((int)p.X, (int)p.Y);
                }
                IsRevolve = false;
            }
        }

        /// <summary>
        /// Sends the text as UTF-8 bytes one at a time, each cast to sbyte. A character such as é
        /// becomes 0xC3 0xA9, which arrive as -61 and -87.
        /// </summary>
        void OfficeSceneContainer_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                byte[] tmpByte = Encoding.GetEncoding("UTF-8").GetBytes(e.Text);
                for (int i = 0; i < tmpByte.Length; i++)
                {
                    SceneManager.m_3dInterface.OnCharacter((sbyte)tmpByte[i]);
                }
            }
        }

        /// <summary>
        /// Coordinates are device-independent units relative to gridMain, truncated to int, the
        /// same space used by the button and wheel handlers.
        /// </summary>
        void OfficeSceneContainer_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                System.Windows.Point p = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseMove((int)p.X, (int)p.Y);
            }
        }

        /// <summary>
        /// Delta is divided by 120, one standard wheel notch. One notch forward sends 1, one back
        /// sends -1, and a fine-scroll delta of 60 sends 0.
        /// </summary>
        void OfficeSceneContainer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                System.Windows.Point p = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnWheel((int)p.X, (int)p.Y, e.Delta / 120);
            }
        }

        /// <summary>
        /// Ends the right-button drag that the matching down handler began.
        /// </summary>
        void OfficeSceneContainer_PreviewMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                IsRevolve = false;
                System.Windows.Point p = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseRightUp((int)p.X, (int)p.Y);
            }
        }

        /// <summary>
        /// Marks the start of a right-button drag and passes the press point to the scene.
        /// </summary>
        void OfficeSceneContainer_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                IsRevolve = true;
                System.Windows.Point p = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseRightDown((int)p.X, (int)p.Y);
            }
        }

        /// <summary>
        /// Left-button up and down only forward the point; unlike the right button, they do not
        /// touch IsRevolve.
        /// </summary>
        void OfficeSceneContainer_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                System.Windows.Point p = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseLeftUp((int)p.X, (int)p.Y);
            }
        }

        void OfficeSceneContainer_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                System.Windows.Point p = e.GetPosition(gridMain);
                SceneManager.m_3dInterface.OnMouseLeftDown((int)p.X, (int)p.Y);
            }
        }

        /// <summary>
        /// Both key handlers convert the WPF key, its modifiers and the Caps Lock toggle through
        /// KeyCodeUtility.ChangeKeyCode before forwarding.
        /// </summary>
        void OfficeSceneContainer_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                SceneManager.m_3dInterface.OnKeyUp(KeyCodeUtility.ChangeKeyCode(e.Key, e.KeyboardDevice.Modifiers, IsCapsLockOn()));
            }
        }

        void OfficeSceneContainer_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                int keyCode = KeyCodeUtility.ChangeKeyCode(e.Key, e.KeyboardDevice.Modifiers, IsCapsLockOn());
                SceneManager.m_3dInterface.OnKeyDown(keyCode);
            }

        }

        /// <summary>
        /// Keeps the window near 16:9. If the width changed and the ratio is off by more than 0.1,
        /// the height follows the width; if only the height changed, the width follows. Resizing to
        /// 1200×900 (ratio 1.333) sets Height to 675. The new size raises SizeChanged again, but
        /// the ratio is then within 0.1, so it stops there.
        /// </summary>
        void OfficeSceneContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = System.Windows.SystemParameters.WorkArea.Width;
            double height = System.Windows.SystemParameters.WorkArea.Height;
            double frameY = System.Windows.SystemParameters.CaptionHeight;

            if (e.WidthChanged)
            {
                if ((Math.Abs(this.Width / this.Height - m_InnerAspectRatio) > 0.1))
                {
                    this.Height = this.Width / m_InnerAspectRatio;
                }
            }
            else if (e.HeightChanged)
            {
                if ((Math.Abs(this.Width / this.Height - m_InnerAspectRatio) > 0.1))
                {
                    this.Width = this.Height * m_InnerAspectRatio;
                }
            }

            // Re-measures gridMain so the scene and later calls get the current surface size.
            GetSize();

            if (SceneManager.State == TdState.Running)
            {
                SceneManager.m_3dInterface.ResizeView((uint)surfWidth, (uint)surfHeight);
            }
            // Keeps the overlay exactly over the window while it is shown.
            if (l != null)
            {
                l.Width = this.Width;
                l.Height = this.Height;
                l.Top = this.Top;
                l.Left = this.Left;

            }

        }

        void OfficeSceneContainer_Deactivated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Resumes the scene each time the window gains focus. Deactivated does nothing, so no
        /// pause pairs with this.
        /// </summary>
        void OfficeSceneContainer_Activated(object sender, EventArgs e)
        {
            if (SceneManager.State == TdState.Running)
            {
                SceneManager.m_3dInterface.Resume();
            }
        }

        /// <summary>
        /// While the scene is Running, the first close request is cancelled and only moves the
        /// state to StartCloseWindow. A close during ClosingWindow is also cancelled. Any other
        /// state lets the window close. A cancelled close keeps the tray icon and the loading
        /// overlay.
        /// </summary>
        void OfficeSceneContainer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            switch (SceneManager.State)
            {
                case TdState.Running:
                    SceneManager.State = TdState.StartCloseWindow;
                    e.Cancel = true;
                    break;
                case TdState.ClosingWindow:
                    e.Cancel = true;
                    break;

            }
            if (e.Cancel)
            {
                return;
            }
            // Reached only when the close goes ahead; the timer and tray icon are released before
            // the window is gone.
            icoTimer.Stop();
            notifyIcon.Dispose();
            if (l != null)
            {
                l.Close();
            }
        }

        /// <summary>
        /// Publishes the window handle, shows the overlay, starts the scene when stopped, blocks
        /// resizing, creates the tray icon and hooks the manager's static notification events.
        /// </summary>
        void OfficeSceneContainer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A directory named like the file would make the FileStream creation fail, so it
                // is removed first. Directory.Delete succeeds only if it is empty, and any failure
                // here is logged while loading continues.
                if (Directory.Exists(Utility.AppDataBaseDir + "\\temp_hwnd.txt"))
                {
                    Directory.Delete(Utility.AppDataBaseDir + "\\temp_hwnd.txt");
                }
                using (FileStream fs = new FileStream(Utility.AppDataBaseDir + "\\temp_hwnd.txt", FileMode.Create, FileAccess.Write))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    // Writes the handle as a decimal number and a newline; FileMode.Create
                    // replaces any older content.
                    sw.WriteLine(new WindowInteropHelper(this).Handle.ToString());
                    sw.Close();
                    sw.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("打开三维窗口", ex);
            }

            //用户系统桌面的宽或高
            double tmpWidth = System.Windows.SystemParameters.WorkArea.Width;
            double tmpHeight = System.Windows.SystemParameters.WorkArea.Height;

            // Sized to the work area and owned by this window, so it stays above the window and
            // closes with it.
            l = new Loading();
            l.Width = tmpWidth;
            l.Height = tmpHeight;
            l.Owner = this;
            l.Show();
            if (SceneManager.State == TdState.Stop)
            {
                double frameY = System.Windows.SystemParameters.CaptionHeight;
                m_InnerAspectRatio = 16.0 / 9.0;

                double surfWidth = 960;
                double surfHeight = 540;

                if (surfWidth >= tmpWidth)
                {
                    surfHeight = tmpWidth / 4 * 3 / m_InnerAspectRatio;
                }
                if (surfHeight >= tmpHeight)
                {
                    surfHeight = tmpHeight / 4 * 3;
                    surfHeight = surfHeight / m_InnerAspectRatio;
                }

                // Fills the work area before GetSize measures gridMain for the scene's initial
                // surface.
                this.Width = tmpWidth;
                this.Height = tmpHeight;

                GetSize();

                m_LastHeight = this.Height;
                m_LastWidth = this.Width;

                //设置SceneManager的TdWindowHandle
                SceneManager.TdWindowPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;

                // These use the fields set by GetSize. Convert.ToUInt32 would throw on a negative
                // value, which GetSize's fallback of 10 prevents.
                SceneManager.TdWindowWidth = Convert.ToUInt32(this.surfWidth);
                SceneManager.TdWindowHeight = Convert.ToUInt32(this.surfHeight);

                if (!m_IsChangingWindow)
                {
                    // Signals TdThreadResetEvent only after TdWindowPtr and both sizes are
                    // assigned, so whatever waits on it sees them set.
                    SceneManager.TdThreadResetEvent.Set();
                }
                this.WindowState = System.Windows.WindowState.Maximized;
                SceneManager.m_3dInterface.ResizeView((uint)this.surfWidth, (uint)this.surfHeight);

                // Static event whose first argument is cast to bool: true maximizes the window,
                // false restores it. It is added each time Loaded finds the state Stop.
                OfficeSceneManager.WindowScale += (scale, n2) =>
                {
                    this.WindowState = (bool)scale ? WindowState.Maximized : WindowState.Normal;
                };
            }
            // Resizing stays off until SceneLoaded turns it back on.
            this.ResizeMode = ResizeMode.NoResize;

            NotifyTrayIcon();

            // IconGlitter flashes the window three times. The audio and message events start the
            // tray flash with a voice or message icon as the alternate image and record the kind
            // in isMsg.
            OfficeSceneManager.IconGlitter += (n1, n2) =>
              {
                  Glitter.Flash(this, 3);
              };
            OfficeSceneManager.NotifyIconAudio += (n1, n2) =>
              {
                  isMsg = false;
                  icoTimer.Start();
                  icoUrl0 = "Resources\\Icons\\AppIcon.ico";
                  icoUrl1 = "Resources\\Icons\\voice_48.ico";
              };
            OfficeSceneManager.NotifyIconMsg += (n1, n2) =>
            {
                isMsg = true;
                icoTimer.Start();
                icoUrl0 = "Resources\\Icons\\AppIcon.ico";
                icoUrl1 = "Resources\\Icons\\msg_48.ico";
            };
        }

        /// <summary>
        /// matrix is fixed at 1, so each size is gridMain's ActualWidth/ActualHeight rounded up
        /// (1365.33 becomes 1366), in device-independent units with no DPI scaling. A negative size
        /// falls back to 10.
        /// </summary>
        private void GetSize()
        {
            double matrix = 1;
            System.Windows.Media.CompositionTarget ct = PresentationSource.FromVisual(this).CompositionTarget as HwndTarget;
            surfWidth = (int)(gridMain.ActualWidth < 0 ? 10 : Math.Ceiling(gridMain.ActualWidth * matrix));
            surfHeight = (int)(gridMain.ActualHeight < 0 ? 10 : Math.Ceiling(gridMain.ActualHeight * matrix));
        }

        /// <summary>
        /// The HwndSource exists from SourceInitialized onward, so WinProc is hooked into the
        /// window's message loop here.
        /// </summary>
        void OfficeSceneContainer_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WinProc);//Tell Windows that we want to override the default Windows Prob
            }
        }

        /// <summary>
        /// 关闭3D场景窗口。
        /// </summary>
        private void CloseTdWindow()
        {
            // Setting StartCloseWindow before Close makes the Closing handler's switch let the
            // close through instead of cancelling it.
            SceneManager.State = TdState.StartCloseWindow;
            SceneManager.m_3dInterface.CloseView();
            this.Close();
        }

        /// <summary>
        /// When a drag ends with the window above 960 wide or 540 high, this snaps the window to
        /// the ratio. A changed height drives the width; otherwise the width drives the height. A
        /// drag ending at 1400×900 with last height 800 gives width 1600. handled stays false, so
        /// WPF still processes every message.
        /// </summary>
        private IntPtr WinProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_EXITSIZEMOVE)
            {
                if (this.Width > 960 || this.Height > 540)
                {
                    if (this.Height != m_LastHeight)
                    {
                        this.Width = this.Height * m_InnerAspectRatio;
                    }
                    else if (0 != m_InnerAspectRatio)
                    {
                        this.Height = this.Width / m_InnerAspectRatio;
                    }
                    m_LastWidth = (int)this.Width;
                    m_LastHeight = (int)this.Height;
                }
            }
            return (IntPtr.Zero);
        }

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern int GetKeyboardState(byte[] pbKeyState);

        /// <summary>
        /// 判断大写键是否为开启状态
        /// </summary>
        /// <returns></returns>
        public static bool IsCapsLockOn()
        {
            // GetKeyboardState fills one byte per virtual key, 256 in all, with the calling
            // thread's keyboard state.
            byte[] keyState = new byte[256];
            GetKeyboardState(keyState);
            // 0x14 is the Caps Lock virtual key, and bit 0 of its state is the toggle; the high
            // bit only tells that the key is held down.
            return ((keyState[0x14] & 1) == 1);
        }

        /// <summary>
        /// Called once from Loaded. Builds the tray icon with Open and Exit menu items, handles
        /// clicks, and wires the flash timer's tick.
        /// </summary>
        private void NotifyTrayIcon()
        {
            ShowInTaskbar = true;
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.BalloonTipText = "Home Working";
            notifyIcon.ShowBalloonTip(2000);
            notifyIcon.Text = "Home Working";
            // Starts on the resting icon; a left click returns to it after flashing.
            notifyIcon.Icon = new System.Drawing.Icon(icoUrl);
            notifyIcon.Visible = true;
            //设置托盘右键菜单
            System.Windows.Forms.MenuItem open = new System.Windows.Forms.MenuItem("Open");
            open.Click += (s, e) =>
            {
                WindowShow();
            };
            System.Windows.Forms.MenuItem exit = new System.Windows.Forms.MenuItem("Exit");
            exit.Click += (s, e) =>
            {
                // Exit shuts down the application, which closes this window and runs the Closing
                // and Closed handlers.
                System.Windows.Application.Current.Shutdown();
            };
            System.Windows.Forms.MenuItem[] childen = new System.Windows.Forms.MenuItem[] { open, exit };
            notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(childen);
            //托盘鼠标点击
            notifyIcon.MouseClick += (o, e) =>
            {
                // A left click shows the window, stops the flash and restores the resting icon.
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    WindowShow();
                    icoTimer.Stop();
                    notifyIcon.Icon = new System.Drawing.Icon(icoUrl);
                    if (isMsg)
                    {
                        isMsg = false;
                    }
                }
                // Checked for any button, so a right click also restores a minimized window.
                if (WindowState == System.Windows.WindowState.Minimized)
                {
                    Activate();
                    WindowState = System.Windows.WindowState.Normal;
                }
            };
            //托盘闪烁
            icoTimer.Interval = TimeSpan.FromSeconds(0.25);
            // With a 0.25 s interval each icon shows for a quarter second, giving two full blinks
            // per second.
            icoTimer.Tick += (s, e) =>
            {
                i++;
                if (i % 2 != 0)
                {
                    notifyIcon.Icon = new System.Drawing.Icon(icoUrl0);
                }
                else
                {
                    notifyIcon.Icon = new System.Drawing.Icon(icoUrl1);
                }
                // Wrapping at 1000, an even number, keeps the odd/even alternation unbroken.
                if (i == 1000)
                {
                    i = 0;
                }
            };
        }

        /// <summary>
        /// 窗口显示
        /// </summary>
        private void WindowShow()
        {
            // Undoes a hidden or collapsed state, puts the window back in the taskbar and gives it
            // focus.
            this.Visibility = System.Windows.Visibility.Visible;
            ShowInTaskbar = true;
            Activate();
        }

        /// <summary>
        /// Records that this window hid the Communication window while minimizing, so restoring
        /// shows it again.
        /// </summary>
        bool collapsedC = false;

        /// <summary>
        /// Set when Communication was visible and not minimized at the moment this window was
        /// minimized; cleared on restore.
        /// </summary>
        public bool activeC = false;
        /// <summary>
        /// Last Maximized or Normal state, which ActiveWindow returns to.
        /// </summary>
        WindowState lastState = WindowState.Maximized;

        /// <summary>
        /// On minimize, hides a visible Communication window along with this one. On Maximized or
        /// Normal, remembers the state, re-measures and resizes the scene, and brings Communication
        /// back only if this handler hid it.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {

            if (WindowState == WindowState.Minimized && Communication.Instance.Visibility == Visibility.Visible)
            {
                if (Communication.Instance.WindowState != WindowState.Minimized)
                {
                    activeC = true;
                }

                Communication.Instance.Visibility = Visibility.Collapsed;
                collapsedC = true;
            }
            if (WindowState == WindowState.Maximized || WindowState == WindowState.Normal)
            {
                lastState = WindowState;
                GetSize();
                if (SceneManager.State == TdState.Running)
                {
                    SceneManager.m_3dInterface.ResizeView((uint)this.surfWidth, (uint)this.surfHeight);
                }
                if (collapsedC)
                {
                    Communication.Instance.Visibility = Visibility.Visible;
                    collapsedC = false;
                    activeC = false;
                }
            }
        }

        /// <summary>
        /// Brings the window back to its last non-minimized state, then focuses it if it is not
        /// already active.
        /// </summary>
        public void ActiveWindow()
        {
            if (WindowState != lastState)
            {
                WindowState = lastState;
            }

            if (!IsActive)
            {
                Activate();
            }
        }

    }
}
