/*
 * A list-row control that shows a contact, department or system entry with an avatar, a name, a
 * member count, an online-platform icon, an unread dot and a plain or highlighted background.
 * Callers drive it mostly through string dependency properties, and each property's change
 * callback writes straight into named XAML elements. A UseType string is read once on Loaded to
 * switch between row variants. Three properties share one callback that works out the platform
 * icon from all three current values. Clicks are reported through Selected and deletes through
 * DeleteChartMember, so the hosting view keeps track of selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using HomeWorking.Universals;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// ContactItem.xaml 的交互逻辑
    /// </summary>
    public partial class ContactItem : UserControl
    {
        public ContactItem()
        {
            InitializeComponent();
            // UseType is applied in the Loaded handler, not in its setter, so it must be set
            // before the control loads; a later change has no effect until the next Loaded.
            this.Loaded += ContactItem_Loaded;
        }

        string useType;
        /// <summary>
        /// This is a plain CLR property, not a dependency property, so it can't be a binding
        /// target. The handled values are "0", "1" and "2"; any other value keeps the XAML
        /// defaults.
        /// </summary>
        public string UseType
        {
            get { return useType; }
            set
            {
                useType = value;

            }
        }

        /// <summary>
        /// "0" and "2" replace any avatar already set and hide the platform icon. All three
        /// variants clear gridRoot's context menu, so only other UseType values keep the one from
        /// XAML. "0" uses FindResource, which throws if the key is missing, while "2" uses
        /// TryFindResource, which gives null instead.
        /// </summary>
        private void ContactItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.UseType == "0")
            {
                AvatarSource = this.FindResource("department_group") as ImageSource;
                imgPlatForm.Visibility = Visibility.Collapsed;
                ellUnread.Visibility = Visibility.Collapsed;
                gridRoot.ContextMenu = null;
            }
            else if (this.UseType == "1")
            {
                gridRoot.ContextMenu = null;
            }
            else if (this.UseType == "2")
            {
                AvatarSource = this.TryFindResource("sys_info") as ImageSource;
                // This overwrites whatever the ContactName callback already put into the text
                // block.
                txtContactName.Text = "系统消息";
                imgPlatForm.Visibility = Visibility.Collapsed;
                gridRoot.ContextMenu = null;
            }
        }



        ImageSource avatarSource;
        /// <summary>
        /// The setter pushes the value straight to imgAvatar. There is no getter, so the field only
        /// holds the last value.
        /// </summary>
        public ImageSource AvatarSource
        {
            set
            {
                this.avatarSource = value;
                imgAvatar.Source = this.avatarSource;
            }
        }

        /// <summary>
        /// A value of "1" gives the highlighted background and makes the bottom separator
        /// transparent; any other non-null value restores the plain look. Null leaves both brushes
        /// unchanged. The callback runs only on a real change, so setting "1" a second time does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty IsContactsCheckedProperty =
         DependencyProperty.Register(
           "IsContactsChecked",
           typeof(string),
           typeof(ContactItem), new FrameworkPropertyMetadata(
           (d, e) =>
           {
               ContactItem ci = d as ContactItem;
               if (e.NewValue != null)
               {
                   string result = e.NewValue.ToString();
                   if (!string.IsNullOrEmpty(result) && result == "1")
                   {
                       ci.borderMain.Background = new System.Windows.Media.BrushConverter().ConvertFromString("#F2F2F2") as System.Windows.Media.Brush;
                       ci.rectLine.Fill = System.Windows.Media.Brushes.Transparent;
                   }
                   else
                   {
                       ci.borderMain.Background = System.Windows.Media.Brushes.White;
                       ci.rectLine.Fill = new System.Windows.Media.BrushConverter().ConvertFromString("#EEEFF2") as System.Windows.Media.Brush;
                   }
               }
           }));
        public string IsContactsChecked
        {
            get { return GetValue(IsContactsCheckedProperty) as string; }
            set { SetValue(IsContactsCheckedProperty, value); }
        }

        /// <summary>
        /// This applies the same rule as IsContactsChecked to the same two brushes, so whichever
        /// property changed last decides the look.
        /// </summary>
        public static readonly DependencyProperty IsWorkChatCheckedProperty =
         DependencyProperty.Register(
           "IsWorkChatChecked",
           typeof(string),
           typeof(ContactItem), new FrameworkPropertyMetadata(
           (d, e) =>
           {
               ContactItem ci = d as ContactItem;
               if (e.NewValue != null)
               {
                   string result = e.NewValue.ToString();
                   if (!string.IsNullOrEmpty(result) && result == "1")
                   {
                       ci.borderMain.Background = new System.Windows.Media.BrushConverter().ConvertFromString("#F2F2F2") as System.Windows.Media.Brush;
                       ci.rectLine.Fill = System.Windows.Media.Brushes.Transparent;
                   }
                   else
                   {
                       ci.borderMain.Background = System.Windows.Media.Brushes.White;
                       ci.rectLine.Fill = new System.Windows.Media.BrushConverter().ConvertFromString("#EEEFF2") as System.Windows.Media.Brush;
                   }
               }
           }));
        public string IsWorkChatChecked
        {
            get { return GetValue(IsWorkChatCheckedProperty) as string; }
            set { SetValue(IsWorkChatCheckedProperty, value); }
        }

        /// <summary>
        /// This is the shared change callback for CI_PlatForm, CI_IsOnline and CI_IsDeparture. It
        /// ignores which one changed and rereads all three, so the icon settles only once the last
        /// needed value arrives. It does nothing when the new value is empty or CI_IsOnline is
        /// unset. Comparisons ignore case. For example, IsOnline "True", PlatForm "Windows" and
        /// IsDeparture "false" select pcOnline, and IsDeparture "True" selects pcOnlineDeparture.
        /// "iOS" or "Android" selects phoneOnline, and IsOnline "false" clears the icon. Any other
        /// combination keeps the previous icon.
        /// </summary>
        private static void CI_PlatFormChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactItem ci = sender as ContactItem;
            if (e.NewValue!=null && !string.IsNullOrEmpty(e.NewValue.ToString()) && !string.IsNullOrEmpty(ci.CI_IsOnline))
            {
                if (ci.CI_IsOnline.ToLower() == "true")
                {
                    if (!string.IsNullOrEmpty(ci.CI_PlatForm))
                    {
                        if (ci.CI_PlatForm.ToLower() == "windows")
                        {
                            if (!string.IsNullOrEmpty(ci.CI_IsDeparture))
                            {
                                if (ci.CI_IsDeparture.ToLower() == "false")
                                {
                                    ci.imgPlatForm.Source = ci.TryFindResource("pcOnline") as ImageSource;
                                }
                                else if (ci.CI_IsDeparture.ToLower() == "true")
                                {
                                    ci.imgPlatForm.Source = ci.TryFindResource("pcOnlineDeparture") as ImageSource;
                                }
                            }
                        }
                        else if (ci.CI_PlatForm.ToLower() == "ios" || ci.CI_PlatForm.ToLower() == "android")
                        {
                            ci.imgPlatForm.Source = ci.TryFindResource("phoneOnline") as ImageSource;
                        }
                    }
                }
                else if (ci.CI_IsOnline.ToLower() == "false")
                {
                    ci.imgPlatForm.Source = null;
                }
            }
        }

        public static readonly DependencyProperty CI_PlatFormProperty =
         DependencyProperty.Register(
           "CI_PlatForm",
           typeof(string),
           typeof(ContactItem), new PropertyMetadata(CI_PlatFormChanged));
        public string CI_PlatForm
        {
            get { return GetValue(CI_PlatFormProperty) as string; }
            set { SetValue(CI_PlatFormProperty, value); }
        }
        public static readonly DependencyProperty CI_IsOnlineProperty =
          DependencyProperty.Register(
            "CI_IsOnline",
            typeof(string),
            typeof(ContactItem), new PropertyMetadata(CI_PlatFormChanged));
        public string CI_IsOnline
        {
            get { return GetValue(CI_IsOnlineProperty) as string; }
            set { SetValue(CI_IsOnlineProperty, value); }
        }

        public static readonly DependencyProperty CI_IsDepartureProperty =
            DependencyProperty.Register(
              "CI_IsDeparture",
              typeof(string),
              typeof(ContactItem), new PropertyMetadata(CI_PlatFormChanged));

        public string CI_IsDeparture
        {
            get { return GetValue(CI_IsDepartureProperty) as string; }
            set { SetValue(CI_IsDepartureProperty, value); }
        }

        /// <summary>
        /// Only the string "1" shows the unread dot; null, empty or any other value collapses it.
        /// </summary>
        public static readonly DependencyProperty IsUnreadProperty =
        DependencyProperty.Register(
          "IsUnread",
          typeof(string),
          typeof(ContactItem), new FrameworkPropertyMetadata(
          (d, e) =>
          {
              ContactItem ci = d as ContactItem;
              string result = e.NewValue?.ToString();
              if (!string.IsNullOrEmpty(result) && result.ToLower() == "1")
              {
                  ci.ellUnread.Visibility = Visibility.Visible;
              }
              else
              {
                  ci.ellUnread.Visibility = Visibility.Collapsed;
              }
          }));

        public string IsUnread
        {
            get { return GetValue(IsUnreadProperty) as string; }
            set { SetValue(IsUnreadProperty, value); }
        }

        /// <summary>
        /// A non-empty URL goes to FileCache.ImageCache5, which hands the image to a callback; a
        /// null image keeps the current avatar. An empty or null URL switches to the default_avatar
        /// resource at once.
        /// </summary>
        public static readonly DependencyProperty AvatarUrlProperty =
         DependencyProperty.Register(
           "AvatarUrl",
           typeof(string),
           typeof(ContactItem), new FrameworkPropertyMetadata(
           (d, e) =>
           {
               if (!string.IsNullOrEmpty(e.NewValue?.ToString()))
               {
                   FileCache.ImageCache5(e.NewValue.ToString(), FileCache.ImageType.Avatars, imgSource =>
                   {
                       if (imgSource != null)
                       {
                           (d as ContactItem).AvatarSource = imgSource;
                       }
                   });
               }
               else
               {
                   ContactItem ci = d as ContactItem;
                   ci.AvatarSource = ci.FindResource("default_avatar") as ImageSource;

               }
           }));

        public string AvatarUrl
        {
            get { return GetValue(AvatarUrlProperty) as string; }
            set { SetValue(AvatarUrlProperty, value); }
        }

        /// <summary>
        /// A null or empty name shows a fixed placeholder text instead of a blank row.
        /// </summary>
        public static readonly DependencyProperty ContactNameProperty =
         DependencyProperty.Register(
           "ContactName",
           typeof(string),
           typeof(ContactItem), new FrameworkPropertyMetadata(
           (d, e) =>
           {
               ContactItem ci = d as ContactItem;
               ci.txtContactName.Text = e.NewValue?.ToString();
               if (string.IsNullOrEmpty(e.NewValue?.ToString()))
               {
                   ci.txtContactName.Text = "未分组";
               }
           }));

        public string ContactName
        {
            get { return GetValue(ContactNameProperty) as string; }
            set { SetValue(ContactNameProperty, value); }
        }

        /// <summary>
        /// A non-empty value is shown with a fixed suffix, so "12" becomes "12人". An empty value
        /// leaves the previous count text on screen.
        /// </summary>
        public static readonly DependencyProperty MemberCountProperty =
         DependencyProperty.Register(
           "MemberCount",
           typeof(string),
           typeof(ContactItem), new FrameworkPropertyMetadata(
           (d, e) =>
           {
               ContactItem ci = d as ContactItem;
               if (!string.IsNullOrEmpty(e.NewValue?.ToString()))
               {
                   ci.txtCount.Text = e.NewValue.ToString() + "人";
               }
           }));

        public string MemberCount
        {
            get { return GetValue(MemberCountProperty) as string; }
            set { SetValue(MemberCountProperty, value); }
        }

        /// <summary>
        /// This applies the same brushes as IsContactsChecked = "1" without changing that property,
        /// so the stored value and what is drawn can differ.
        /// </summary>
        public void SelectedBrush()
        {
            this.borderMain.Background = new System.Windows.Media.BrushConverter().ConvertFromString("#F2F2F2") as System.Windows.Media.Brush;
            this.rectLine.Fill = System.Windows.Media.Brushes.Transparent;
        }
        /// <summary>
        /// Counterpart of SelectedBrush that applies the brushes of the unchecked state.
        /// </summary>
        public void UnselectedBrush()
        {
            this.borderMain.Background = System.Windows.Media.Brushes.White;
            this.rectLine.Fill = new System.Windows.Media.BrushConverter().ConvertFromString("#EEEFF2") as System.Windows.Media.Brush;
        }
        public event EventHandler Selected;
        /// <summary>
        /// Raises Selected with this control as sender and null arguments; the host decides how the
        /// highlight changes.
        /// </summary>
        private void BorderMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Selected?.Invoke(this, null);
        }

        /// <summary>
        /// Hovering makes the separator transparent. MouseLeave restores it whether or not the row
        /// is checked.
        /// </summary>
        private void BorderMain_MouseEnter(object sender, MouseEventArgs e)
        {
            this.rectLine.Fill = System.Windows.Media.Brushes.Transparent;
        }

        private void BorderMain_MouseLeave(object sender, MouseEventArgs e)
        {
            this.rectLine.Fill = new System.Windows.Media.BrushConverter().ConvertFromString("#EEEFF2") as System.Windows.Media.Brush;
        }

        /// <summary>
        /// Handlers get the row's Uid string as sender, not the control, together with the click's
        /// RoutedEventArgs, so they must cast sender to string.
        /// </summary>
        public event EventHandler DeleteChartMember;
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            DeleteChartMember?.Invoke(this.Uid, e);
        }
    }
}
