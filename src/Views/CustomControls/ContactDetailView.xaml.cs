/*
 * Shows one contact's details, namely avatar, name, gender, department, title and location, with
 * call, message and navigate buttons. Each string dependency property copies its new value into a
 * named TextBlock from its change callback, and AvatarUrl loads the image through FileCache. The
 * name callback also hides the action grid when Uid equals GlobalData.UserID, so Uid must be set
 * before ContactName. SetAnim plays a chained bounce across the three button transforms. The call
 * and navigate buttons send numeric message codes with Uid to OfficeSceneManager before acting.
 */
using HomeWorking.Models;
using HomeWorking.Universals;
using HomeWorking.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using HomeWorking.SceneManager;

namespace HomeWorking.Views.CustomControls
{
    public partial class ContactDetailView : UserControl
    {
        public static readonly DependencyProperty AvatarUrlProperty =
           DependencyProperty.Register("AvatarUrl", typeof(string), typeof(ContactDetailView),
               new FrameworkPropertyMetadata((d, e) =>
               {
                   // A null or empty URL is ignored, so the image already shown stays in place.
                   if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
                   {
                       FileCache.ImageCache5(e.NewValue.ToString(), FileCache.ImageType.Avatars, imgSource =>
                       {
                           if (imgSource != null)
                           {
                               (d as ContactDetailView).AvatarSource = imgSource;
                           }
                       });
                   }
               }));

        public static readonly DependencyProperty ContactNameProperty =
            DependencyProperty.Register("ContactName", typeof(string), typeof(ContactDetailView),
                new FrameworkPropertyMetadata((d, e) =>
                {
                    var detail = (d as ContactDetailView);

                    detail.txtContactName.Text = e.NewValue as string;

                    // The check uses Uid as it is when the name changes, so Uid has to be assigned
                    // first. A contact whose Uid equals GlobalData.UserID gets the action grid
                    // collapsed, and any other contact gets it shown.
                    if (detail.Uid == GlobalData.UserID)
                    {
                        detail.gridActive.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        detail.gridActive.Visibility = Visibility.Visible;
                    }

                }));

        public static readonly DependencyProperty GenderProperty =
           DependencyProperty.Register("Gender", typeof(string), typeof(ContactDetailView),
               new FrameworkPropertyMetadata((d, e) =>
               {
                   var detail = (d as ContactDetailView);
                   var gender = e.NewValue as string;
                   // Code "1" and code "2" are replaced with their display labels, and other
                   // non-empty text is shown unchanged. Null or empty leaves the previous text in
                   // txtGender.
                   if (!string.IsNullOrEmpty(gender))
                   {
                       if (gender == "1")
                           gender = "男";
                       else if (gender == "2")
                           gender = "女";
                       detail.txtGender.Text = gender;
                   }

               }));

        public static readonly DependencyProperty DepartmentProperty =
             DependencyProperty.Register("Department", typeof(string), typeof(ContactDetailView),
                 new FrameworkPropertyMetadata((d, e) =>
                 {
                     ((ContactDetailView)d).txtDepartment.Text = e.NewValue as string;
                 }));

        public static readonly DependencyProperty ContactTitleProperty =
            DependencyProperty.Register("ContactTitle", typeof(string), typeof(ContactDetailView),
                new FrameworkPropertyMetadata((d, e) =>
                {
                    ((ContactDetailView)d).txtTitle.Text = e.NewValue as string;
                }));

        public static readonly DependencyProperty LocationProperty =
             DependencyProperty.Register("Location", typeof(string), typeof(ContactDetailView),
                 new FrameworkPropertyMetadata((d, e) =>
                 {
                     ((ContactDetailView)d).txtLocation.Text = e.NewValue as string;
                 }));

        public static readonly DependencyProperty LocationIDProperty =
            DependencyProperty.Register("LocationID", typeof(string), typeof(ContactDetailView),
                new FrameworkPropertyMetadata((d, e) =>
                {
                }));

        public ContactDetailView()
        {
            InitializeComponent();

            this.Loaded += ContactDetailView_Loaded;
        }

        private void ContactDetailView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Bounces the call button at once. When that finishes, the message button bounces, and
        /// then the nav button; each of those two starts with t = -50.
        /// </summary>
        public void SetAnim()
        {
            AnimationY(transCall, 0, () => { AnimationY(transMsg, -50, () => AnimationY(transNav, -50)); });
            
        }
        /// <summary>
        /// Moves trans.Y to -6 over 100 ms and back again through AutoReverse, so one bounce lasts
        /// 200 ms. t is the BeginTime in milliseconds. A negative value such as -50 starts the
        /// timeline already 50 ms in, which leaves 150 ms visible. act runs from Completed, after
        /// the reverse half has finished.
        /// </summary>
        void AnimationY(System.Windows.Media.TranslateTransform trans, double t, Action act = null)
        {
            var anim = new System.Windows.Media.Animation.DoubleAnimation()
            {
                To = -6,
                Duration = TimeSpan.FromMilliseconds(100),
                BeginTime = TimeSpan.FromMilliseconds(t),
                AutoReverse = true,
                DecelerationRatio = 0.2,
                AccelerationRatio = 0.2,
            };
            anim.Completed += (s, e) =>
            {
                act?.Invoke();
            };
            // BeginAnimation replaces any animation already running on Y, so calling SetAnim again
            // restarts the bounce from the current position.
            trans.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, anim);
        }

        private ImageSource avatarSource;
        /// <summary>
        /// Write-only property: it stores the image and shows it in imgAvatar.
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

        public string LocationID
        {
            get { return GetValue(LocationIDProperty) as string; }
            set { SetValue(LocationIDProperty, value); }
        }

        /// <summary>
        /// Shows the avatar at once from FileCache.ImageCache. Setting AvatarUrl then runs the
        /// property callback, and its ImageCache5 result replaces that image if it is non-null.
        /// With no avatar, the default_avatar resource is shown and AvatarUrl becomes an empty
        /// string; the callback ignores this and the avatar click does nothing. The name goes only
        /// into the TextBlock, so the ContactName property and the action-grid visibility are not
        /// updated.
        /// </summary>
        public void SetDetail(string avatar, string name)
        {
            if (!string.IsNullOrEmpty(avatar))
            {
                AvatarSource = FileCache.ImageCache(avatar, FileCache.ImageType.Avatars);
                AvatarUrl = avatar;
            }
            else
            {
                imgAvatar.Source = TryFindResource("default_avatar") as System.Windows.Media.Imaging.BitmapImage;
                AvatarUrl = "";
            }

            txtContactName.Text = name;
        }

        private void ImgAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The avatar viewer opens non-modally, owned by the hosting window, and only when a
            // URL is known.
            if (!string.IsNullOrEmpty(AvatarUrl))
            {
                new AvatarView(AvatarUrl, null) { Owner = Window.GetWindow(this) }.Show();
            }
        }

        private void BtnCall_Click(object sender, RoutedEventArgs e)
        {
            // A call already in progress blocks a new one. The message box asks the user to close
            // the current call first.
            if (Utility.IsSpeaking)
            {
                InfoBox.Show("请先关闭当前通话再呼叫", "", MessageBoxButton.OK);
                return;
            }
            // Code 1009 and Uid are sent before the VoiceCall window opens. That window is shown
            // non-modally with this view's Uid, name and avatar URL.
            OfficeSceneManager.Instance.SentMessage(1009, this.Uid);
            var voice = new VoiceCall(new VoiceInfo() { UserId = this.Uid, UserName = ContactName, AvatarUrl = AvatarUrl, Flag = "sInitiator" });
            voice.Show();
        }

        private void BtnMsg_Click(object sender, RoutedEventArgs e)
        {
            // An empty Uid means there is no contact to message, so nothing is raised.
            if (!string.IsNullOrEmpty(this.Uid))
            {
                EventExpress.Instance.SendMsgInvoke(this.Uid);
            }
        }

        private void BtnNav_Click(object sender, RoutedEventArgs e)
        {
            // Code 1007 and Uid are sent before ToMinimized is called on the Communication
            // instance.
            OfficeSceneManager.Instance.SentMessage(1007, this.Uid);
            Communication.Instance.ToMinimized();
        }
    }
}
