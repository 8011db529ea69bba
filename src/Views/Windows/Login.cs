/*
 * Login window: on load it writes its native handle to temp_hwnd.txt, then fills the form from the
 * saved StartUser and may log in at once. UserLogin checks the inputs, serializes the account and
 * the MD5 of the password to JSON, subscribes to OfficeSceneManager.LoginState and opens the 3D
 * window. The result string comes back through OfficeSceneManager_LoginState. A "1" saves the
 * credentials and closes the window; codes with a message end in a restart of HomeWorking.exe. The
 * checkboxes save remember-password and auto-login at once, and closing the window disposes the
 * StartUser.
 */
using log4net;
using HomeWorking.SceneManager;
using HomeWorking.Universals;
using HomeWorking.Universals.DBQuery;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Media;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();

            Loaded += Login_Loaded;

            Closing += Login_Closing;
        }

        /// <summary>
        /// 记录登录状态类
        /// </summary>
        public StartUser SUser
        {
            // Lazily creates the StartUser, so the getter does not return null, even after
            // Login_Closing sets the field to null.
            get
            {
                if (sUser == null)
                {
                    sUser = new StartUser();
                }
                return sUser;
            }
            set
            {
                sUser = value;
            }
        }
        StartUser sUser;

        /// <summary>
        /// 初始化用户界面
        /// </summary>
        private void Login_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handle text is written only after Loaded, when WindowInteropHelper can
                // return the real handle; any failure is logged and loading goes on.
                if (Directory.Exists(Utility.AppDataBaseDir + "\\temp_hwnd.txt"))
                {
                    Directory.Delete(Utility.AppDataBaseDir + "\\temp_hwnd.txt");
                }
                using (FileStream fs = new FileStream(Utility.AppDataBaseDir + "\\temp_hwnd.txt", FileMode.Create, FileAccess.Write))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine(new WindowInteropHelper(this).Handle.ToString());
                    sw.Close();
                    sw.Dispose();
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("Login_Loaded", ex);
            }


            // Fields are filled only when the saved account and the saved encrypted password are
            // both non-empty; with either one empty the form stays blank.
            SUser.GetStartUserInfo();
            if (!string.IsNullOrEmpty(SUser.Account) && !string.IsNullOrEmpty(SUser.Pwd))
            {
                txtAccount.Text = SUser.Account;
                string pwd = CryptoService.Decrypt(SUser.Pwd);
                if (SUser.RememberPwd == 1)
                {
                    cbRememberPwd.IsChecked = true;
                    txtPwd.Password = pwd;
                }
                else
                {
                    cbRememberPwd.IsChecked = false;
                    txtPwd.Password = string.Empty;
                }
                // Auto login copies the decrypted password into the box even when
                // remember-password is 0, because UserLogin reads it from there.
                if (SUser.Auto == 1)
                {
                    cbAutoLogin.IsChecked = true;
                    txtPwd.Password = pwd;
                    UserLogin();
                }
                else
                {
                    cbAutoLogin.IsChecked = false;
                }
            }
        }

        #region User 登陆状态更改3d界面
        /// <summary>
        /// 接受头部登录状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OfficeSceneManager_LoginState(object sender, EventArgs e)
        {
            // The sender carries the login result as a string; a non-string or empty sender skips
            // all handling except the voice event at the end.
            string userItemStr = sender as string;
            if (!string.IsNullOrEmpty(userItemStr))
            {
                if (userItemStr == "1")
                {
                    Utility.isLogout = false;
                    string pwd = string.Empty;
                    if (isPwdShow)
                    {
                        pwd = txtPwdShow.Text.Trim();
                    }
                    else
                    {
                        pwd = txtPwd.Password.Trim();
                    }
                    // The password is read from whichever box is visible, as in UserLogin, and
                    // saved encrypted only after a successful "1" result.
                    SUser.UpdateUser(txtAccount.Text.Trim(), CryptoService.Encrypt(pwd));

                    // Unsubscribing before Close stops later LoginState events from reaching this
                    // closed window.
                    OfficeSceneManager.LoginState -= OfficeSceneManager_LoginState;
                    Close();
                }
                else
                {
                    MessageBoxResult result = MessageBoxResult.None;
                    if (userItemStr == "2")
                    {
                        result = InfoBox.Show("密码错误", string.Empty, MessageBoxButton.OK);
                    }
                    else if (userItemStr == "5")
                    {
                        result = InfoBox.Show("没有此账号", string.Empty, MessageBoxButton.OK);
                    }
                    else if (userItemStr == "6")
                    {
                        result = InfoBox.Show("该账号被停用，如有疑问请联系管理员", string.Empty, MessageBoxButton.OK);
                    }
                    // Only "2", "5" and "6" show a box; any other code leaves result at None, so
                    // nothing restarts and the window stays open.
                    if (result == MessageBoxResult.OK)
                    {
                        Process pro = new Process();
                        pro.StartInfo.FileName = Utility.BaseDir + "HomeWorking.exe";
                        pro.StartInfo.UseShellExecute = false;
                        pro.Start();
                        QuitApp();
                    }
                }
            }
            // Raised on every call, for success, failure or an empty sender.
            EventExpress.Instance.VoiceStateInvoke("sOverTime");
        }
        #endregion
        /// <summary>
        /// 关闭当前窗口 - 程序关闭
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            QuitApp();
        }
        /// <summary>
        /// Shuts down the 3D side first: sets the closing state, closes the view and stops the 3D
        /// thread, then closes the window and ends the process with exit code 0.
        /// </summary>
        private void QuitApp()
        {
            OfficeSceneManager.Instance.State = TdState.StartCloseWindow;
            OfficeSceneManager.Instance.m_3dInterface.CloseView();
            OfficeSceneManager.Instance.Stop3dThread();
            Close();
            Environment.Exit(0);
        }
        /// <summary>
        /// 用户登录
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            UserLogin();
        }
        /// <summary>
        /// 用户登录
        /// </summary>
        private void UserLogin()
        {
            // The account and the password are trimmed before the empty checks, so input of only
            // spaces counts as empty.
            if (String.IsNullOrEmpty(txtAccount.Text.Trim()))
            {
                InfoBox.Show("请输入您的账号", string.Empty, MessageBoxButton.OK);
                return;
            }
            string pwd = string.Empty;
            if (isPwdShow)
            {
                pwd = txtPwdShow.Text.Trim();
            }
            else
            {
                pwd = txtPwd.Password.Trim();
            }
            if (string.IsNullOrEmpty(pwd))
            {
                InfoBox.Show("请输入密码", string.Empty, MessageBoxButton.OK);
                return;
            }
            // The password is sent only as an MD5 hash, while the saved copy uses
            // CryptoService.Encrypt so it can be decrypted on the next load.
            string jsonStr = JsonConvert.SerializeObject(new j<string,string>(txtAccount.Text.Trim(), CryptoService.GetMd5Hash(pwd)));

            // Removing before adding keeps one subscription; without it, repeated Enter presses or
            // clicks would run the result handler several times for one result.
            OfficeSceneManager.LoginState -= OfficeSceneManager_LoginState;
            OfficeSceneManager.LoginState += OfficeSceneManager_LoginState;
            OfficeSceneManager.Instance.Open3dWindow(jsonStr);
        }
        /// <summary>
        /// Tells which control holds the password: txtPwdShow when true, txtPwd when false.
        /// </summary>
        bool isPwdShow = false;
        /// <summary>
        /// 查看密码
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            isPwdShow = true;
            txtPwd.Visibility = Visibility.Collapsed;
            txtPwdShow.Visibility = Visibility.Visible;
            // Copies the current password into the plain-text box so the shown value matches.
            txtPwdShow.Text = txtPwd.Password;
        }
        /// <summary>
        /// 不查看密码
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            isPwdShow = false;
            txtPwd.Visibility = Visibility.Visible;
            txtPwdShow.Visibility = Visibility.Collapsed;
            // Edits made in the plain-text box are carried back to the PasswordBox only here.
            txtPwd.Password = txtPwdShow.Text;
        }
        /// <summary>
        /// 密码框内容改变
        /// </summary>
        private void txtPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtPwd.Password))
            {
                // An empty box gets the visualText resource as its background; any text clears the
                // background.
                txtPwd.SetResourceReference(Control.BackgroundProperty, "visualText");
            }
            else
            {
                txtPwd.Background = null;
            }
            // Keeps the plain-text copy in step with the PasswordBox on each change.
            txtPwdShow.Text = txtPwd.Password;
        }
        /// <summary>
        /// 自动登录状态更改
        /// </summary>
        private void CbAutoLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            // Each checkbox change is saved at once through StartUser, not only on login.
            SUser.UpdateAuto(0);
        }
        /// <summary>
        /// 自动登录状态更改
        /// </summary>
        private void CbAutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            SUser.UpdateAuto(1);
        }
        /// <summary>
        /// 记住密码
        /// </summary>
        private void CbRememberPwd_Checked(object sender, RoutedEventArgs e)
        {
            SUser.UpdateRememberPwd(1);
        }
        /// <summary>
        /// 不记住密码
        /// </summary>
        private void CbRememberPwd_Unchecked(object sender, RoutedEventArgs e)
        {
            SUser.UpdateRememberPwd(0);
        }
        /// <summary>
        /// 窗口关闭时释放登录状态
        /// </summary>
        private void Login_Closing(object sender, CancelEventArgs e)
        {
            if (SUser != null)
            {
                // Disposes the current StartUser and clears the field; a later SUser access
                // creates a new one.
                SUser.Dispose();
                SUser = null;
            }
        }
        /// <summary>
        /// 回车登录
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels from the window, so Enter starts a login whichever child
            // control has focus.
            if (e.Key == Key.Enter)
            {
                UserLogin();
            }
        }
        /// <summary>
        /// 窗口鼠标左键按下移动
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down, and the empty catch stops that
                // from crashing the window.
                DragMove();
            }
            catch
            {
            }
        }
    }
}
