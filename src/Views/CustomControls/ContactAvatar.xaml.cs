/*
 * Shows a contact's avatar, name and an online-status icon, and opens a modal detail window when
 * the avatar is clicked. Setting AvatarUrl asks FileCache for the image, and a non-null result is
 * pushed into the Image through the write-only AvatarSource property. The three CV_ string
 * properties share one change handler that reads all three current values. Because of that, the
 * platform icon settles correctly whatever order bindings assign them in. A click sends message
 * code 1006 with the control's Uid before opening ContactDetail, so Uid must hold the contact's
 * id.
 */
using HomeWorking.SceneManager;
using HomeWorking.Universals;
using HomeWorking.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace HomeWorking.Views.CustomControls
{
    public partial class ContactAvatar : UserControl
    {

        public static readonly DependencyProperty AvatarUrlProperty =
            DependencyProperty.Register("AvatarUrl", typeof(string), typeof(ContactAvatar),
                new FrameworkPropertyMetadata((d, e) =>
                {
                    // A null or empty URL is ignored, so the image already shown stays in place
                    // rather than being cleared.
                    if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
                    {
                        FileCache.ImageCache5(e.NewValue.ToString(), FileCache.ImageType.Avatars, imgSource =>
                        {
                            // The image reaches the control only through this callback, and a null
                            // result leaves the current image untouched.
                            if (imgSource != null)
                            {

                                (d as ContactAvatar).AvatarSource = imgSource;
                            }

                        });
                    }
                }));

        public static readonly DependencyProperty ContactNameProperty =
            DependencyProperty.Register("ContactName", typeof(string), typeof(ContactAvatar),
                new FrameworkPropertyMetadata((d, e) =>
                {
                    ((ContactAvatar)d).txtContactName.Text = e.NewValue as string;
                }));

        public ContactAvatar()
        {
            InitializeComponent();
        }

        private ImageSource avatarSource;
        /// <summary>
        /// Write-only property: it stores the image and shows it in imgAvatar. Code that needs to
        /// read the displayed image must use imgAvatar.Source.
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


        public static readonly DependencyProperty CV_IsOnlineProperty = DependencyProperty.Register(
                "CV_IsOnline", typeof(string), typeof(ContactAvatar), new PropertyMetadata(CV_PlatFormChanged));
        public static readonly DependencyProperty CV_IsDepartureProperty = DependencyProperty.Register(
                "CV_IsDeparture", typeof(string), typeof(ContactAvatar), new PropertyMetadata(CV_PlatFormChanged));
        public static readonly DependencyProperty CV_PlatFormProperty = DependencyProperty.Register(
                "CV_PlatForm", typeof(string), typeof(ContactAvatar), new PropertyMetadata(CV_PlatFormChanged));
        /// <summary>
        /// Runs when any of the three status properties changes. e.NewValue is the value of
        /// whichever property changed, and a null or empty change leaves the icon as it was.
        /// ToLower makes the comparisons case-insensitive. Example: IsOnline "True", PlatForm
        /// "Windows" and IsDeparture "false" pick pcOnline, and IsDeparture "true" picks
        /// pcOnlineDeparture. PlatForm "iOS" or "Android" picks phoneOnline whatever IsDeparture
        /// holds.
        /// </summary>
        private static void CV_PlatFormChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactAvatar atatar = sender as ContactAvatar;

            if (e.NewValue!=null && !string.IsNullOrEmpty(e.NewValue.ToString()) && !string.IsNullOrEmpty(atatar.CV_IsOnline))
            {
                if (atatar.CV_IsOnline.ToLower() == "true")
                {
                    if (!string.IsNullOrEmpty(atatar.CV_PlatForm))
                    {
                        if (atatar.CV_PlatForm.ToLower() == "windows")
                        {
                            // For Windows the icon depends on IsDeparture. If it is empty, or any
                            // text other than true or false, the icon is left unchanged.
                            if (!string.IsNullOrEmpty(atatar.CV_IsDeparture))
                            {
                                if (atatar.CV_IsDeparture.ToLower() == "false")
                                {
                                    // TryFindResource returns null when the key is not found,
                                    // which leaves the icon blank.
                                    atatar.imgPlatForm.Source = atatar.TryFindResource("pcOnline") as ImageSource;
                                }
                                else if (atatar.CV_IsDeparture.ToLower() == "true")
                                {
                                    atatar.imgPlatForm.Source = atatar.TryFindResource("pcOnlineDeparture") as ImageSource;
                                }
                            }
                        }
                        else if (atatar.CV_PlatForm.ToLower() == "ios" || atatar.CV_PlatForm.ToLower() == "android")
                        {
                            atatar.imgPlatForm.Source = atatar.TryFindResource("phoneOnline") as ImageSource;
                        }
                    }
                }
                else if(atatar.CV_IsOnline.ToLower() == "false")
                {
                    // Only an explicit "false" clears the icon. IsOnline text other than true or
                    // false changes nothing.
                    atatar.imgPlatForm.Source = null;
                }

            }
        }

        public string CV_IsOnline
        {
            get { return GetValue(CV_IsOnlineProperty) as string; }
            set { SetValue(CV_IsOnlineProperty, value); }
        }

        public string CV_IsDeparture
        {
            get { return GetValue(CV_IsDepartureProperty) as string; }
            set { SetValue(CV_IsDepartureProperty, value); }
        }
        public string CV_PlatForm
        {
            get { return GetValue(CV_PlatFormProperty) as string; }
            set { SetValue(CV_PlatFormProperty, value); }
        }
        private void ImgAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OfficeSceneManager.Instance.SentMessage(1006, this.Uid);
            ContactDetail w = new ContactDetail(AvatarUrl, ContactName, this.Uid);
            // Setting Owner ties the dialog to the window hosting this control. ShowDialog then
            // blocks until ContactDetail closes.
            w.Owner = Window.GetWindow(this);
            w.ShowDialog();
        }
    }
}
