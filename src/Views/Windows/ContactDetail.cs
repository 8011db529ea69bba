/*
 * Shows one contact's profile in a draggable window and offers call, message and navigate actions
 * for that contact. The three-argument constructor stores the avatar URL, name and member ID, and
 * the Loaded handler turns them into UI state. Loaded also subscribes to the static
 * OfficeSceneManager.ContactDetailCallback, which later supplies gender, department, title and
 * location. The window unsubscribes when it closes. The dependency properties let callers set the
 * same text fields directly, since each change callback writes straight into its TextBlock or
 * image.
 */
using AForge.Video.DirectShow;
using HomeWorking.Models;
using HomeWorking.SceneManager;
using HomeWorking.Universals;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// ContactDetail.xaml 的交互逻辑
    /// </summary>
    public partial class ContactDetail : Window
    {
        /// <summary>
        /// Loads the avatar through FileCache only when the new value is non-empty, so clearing the
        /// URL leaves the current image in place. The stored URL is what the avatar click and the
        /// call button later read.
        /// </summary>
        public static readonly DependencyProperty AvatarUrlProperty = DependencyProperty.Register("AvatarUrl", typeof(string)
                   , typeof(ContactDetail), new FrameworkPropertyMetadata((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                   {
                       if (!string.IsNullOrEmpty(e.NewValue.ToString()))
                       {
                           (d as ContactDetail).AvatarSource = FileCache.ImageCache(e.NewValue.ToString(), FileCache.ImageType.Avatars);
                       }
                   }));

        /// <summary>
        /// Each text property's change callback copies the new value into the matching named
        /// element, so the property and the shown text stay in step.
        /// </summary>
        public static readonly DependencyProperty ContactNameProperty = DependencyProperty.Register("ContactName", typeof(string)
                   , typeof(ContactDetail), new FrameworkPropertyMetadata((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                   {
                       (d as ContactDetail).txtContactName.Text = e.NewValue.ToString();
                   }));

        public static readonly DependencyProperty GenderProperty = DependencyProperty.Register("Gender", typeof(string)
                   , typeof(ContactDetail), new FrameworkPropertyMetadata((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                   {
                       (d as ContactDetail).txtGender.Text = e.NewValue.ToString();
                   }));
        public static readonly DependencyProperty DepartmentProperty = DependencyProperty.Register("Department", typeof(string)
                   , typeof(ContactDetail), new FrameworkPropertyMetadata((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                   {
                       (d as ContactDetail).txtDepartment.Text = e.NewValue.ToString();
                   }));

        public static readonly DependencyProperty ContactTitleProperty = DependencyProperty.Register("ContactTitle", typeof(string)
                  , typeof(ContactDetail), new FrameworkPropertyMetadata((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                  {
                      (d as ContactDetail).txtTitle.Text = e.NewValue.ToString();
                  }));

        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(string)
                  , typeof(ContactDetail), new FrameworkPropertyMetadata((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                  {
                      (d as ContactDetail).txtLocation.Text = e.NewValue.ToString();
                  }));

        /// <summary>
        /// These fields are filled only by the three-argument constructor and stay null with the
        /// parameterless one.
        /// </summary>
        private string avatar = null;
        private string name = null;
        private string memberID = null;
        private ImageSource avatarSource;

        public ContactDetail()
        {
            InitializeComponent();
            // Work that touches named elements waits for Loaded, after InitializeComponent has
            // built the tree.
            Loaded += ContactDetail_Loaded;
        }

        public ContactDetail(string img, string name, string id)
        {
            InitializeComponent();
            this.avatar = img;
            this.name = name;
            this.memberID = id;
            Loaded += ContactDetail_Loaded;
        }

        /// <summary>
        /// Runs when the window is loaded and applies the constructor's values to the controls.
        /// </summary>
        private void ContactDetail_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(avatar))
            {
                AvatarSource = FileCache.ImageCache(avatar, FileCache.ImageType.Avatars);
                // Sets the dependency property as well as the image, because
                // ImgAvatar_MouseLeftButtonDown and BtnCall_Click read AvatarUrl rather than the
                // private field.
                AvatarUrl = avatar;
            }
            txtContactName.Text = name;
            //提供员工信息回调
            OfficeSceneManager.ContactDetailCallback += OfficeSceneManager_ContactDetailCallback;
            // The callback is a static event, so without this unsubscribe the closed window would
            // stay referenced and keep receiving updates.
            Closed += (s, a) => OfficeSceneManager.ContactDetailCallback -= OfficeSceneManager_ContactDetailCallback;
            // Hides the action area when the shown contact is the signed-in user, so a user cannot
            // call, message or navigate to themselves.
            if (memberID == GlobalData.UserID)
            {
                gridActive.Visibility = Visibility.Collapsed;
            }
            else
            {
                gridActive.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The detail object arrives as the event sender. A sender of any other type is ignored.
        /// The member ID is not compared, so any detail raised while the window is open is shown.
        /// </summary>
        private void OfficeSceneManager_ContactDetailCallback(object sender, EventArgs e)
        {
            ContactDetailInfo detail = sender as ContactDetailInfo;
            if (detail != null)
            {
                string gender = "";
                // Gender code "1" maps to 男 and "2" to 女. Any other code, including null, shows an
                // empty string.
                if (detail.Gender == "1")
                {
                    gender = "男";
                }
                else if (detail.Gender == "2")
                {
                    gender = "女";
                }
                txtGender.Text = gender;
                txtDepartment.Text = detail.DepartmentName;
                txtTitle.Text = detail.MemberTitle;
                txtLocation.Text = detail.Location;
            }
        }

        /// <summary>
        /// Write-only, because the field is never read back. Setting it also pushes the image into
        /// imgAvatar at once.
        /// </summary>
        public ImageSource AvatarSource
        {
            set
            {
                avatarSource = value;
                imgAvatar.Source = avatarSource;
            }
        }

        public string AvatarUrl
        {
            get { return GetValue(AvatarUrlProperty) as string; }
            set { SetValue(AvatarUrlProperty, value); }
        }

        public string ContactName
        {
            get { return GetValue(ContactNameProperty) as string; }
            set { SetValue(ContactNameProperty, value); }
        }

        public string Gender
        {
            get { return GetValue(GenderProperty) as string; }
            set { SetValue(GenderProperty, value); }
        }

        public string Department
        {
            get { return GetValue(DepartmentProperty) as string; }
            set { SetValue(DepartmentProperty, value); }
        }

        public string ContactTitle
        {
            get { return GetValue(ContactTitleProperty) as string; }
            set { SetValue(ContactTitleProperty, value); }
        }

        public string Location
        {
            get { return GetValue(LocationProperty) as string; }
            set { SetValue(LocationProperty, value); }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ImgAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(AvatarUrl))
            {
                // Window.GetWindow(this) resolves to this window, so the viewer is owned by the
                // detail window.
                AvatarView av = new AvatarView(AvatarUrl, null)
                {
                    Owner = Window.GetWindow(this),
                };
                av.Show();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, and the empty catch
                // lets such a click pass silently.
                this.DragMove();
            }
            catch
            {

            }
        }

        private void BtnCall_Click(object sender, RoutedEventArgs e)
        {
            // Only one call at a time: while Utility.IsSpeaking is set, the user is told to end
            // the current call and nothing is sent.
            if (Utility.IsSpeaking)
            {
                InfoBox.Show("请先关闭当前通话再呼叫", "", MessageBoxButton.OK);
                return;
            }
            // The scene manager is notified with code 1009 and the contact's ID before the call
            // window opens.
            OfficeSceneManager.Instance.SentMessage(1009, memberID);
            // The "sInitiator" flag marks this side as the caller. The contact's name and avatar
            // URL go with it for display.
            VoiceCall voiceCall = new VoiceCall(new VoiceInfo() { UserId = memberID, UserName = name, AvatarUrl = AvatarUrl, Flag = "sInitiator" });
            voiceCall.Show();
        }

        private void BtnMsg_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing without a member ID, which is the case with the parameterless
            // constructor.
            if (!string.IsNullOrEmpty(memberID))
            {
                EventExpress.Instance.SendMsgInvoke(memberID);
                this.Close();
            }
        }

        private void BtnNav_Click(object sender, RoutedEventArgs e)
        {
            // Sends code 1007 with the contact's ID, then closes this window and minimizes the
            // Communication window.
            OfficeSceneManager.Instance.SentMessage(1007, memberID);
            this.Close();
            Communication.Instance.ToMinimized();
        }
    }
}
