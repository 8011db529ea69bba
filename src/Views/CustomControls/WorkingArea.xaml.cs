/*
 * Displays one work area as a card in a WPF UserControl. Its string dependency properties drive
 * the visuals: the area name text, a location marker, a lock icon, the go-to button caption and a
 * cached area image. Hovering highlights the card and zooms the image. The go-to button serialises
 * the element's Uid and a lock status to JSON, sends it through OfficeSceneManager, then closes
 * the hosting window. Whether the area counts as locked for the current user comes from comparing
 * ManagerID with GlobalData.UserID, both here and in the IsFree and ManagerID callbacks.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using HomeWorking.Universals;
using HomeWorking.SceneManager;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// WorkingArea.xaml 的交互逻辑
    /// </summary>
    public partial class WorkingArea : UserControl
    {
        public static readonly DependencyProperty IsHereProperty =
        DependencyProperty.Register("IsHere", typeof(string), typeof(WorkingArea),
        new FrameworkPropertyMetadata(new PropertyChangedCallback(
                    (d, e) =>
                    {
                        // Only a value whose lowercased text is "true" shows the marker; "True",
                        // "TRUE" and "true" all match, and any other text hides it. Hidden keeps
                        // the marker's layout space.
                        var wa = d as WorkingArea;
                        if (e.NewValue.ToString().ToLower() == "true")
                        {
                            wa.imgLocation.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            wa.imgLocation.Visibility = Visibility.Hidden;
                        }
                    }
                ))
            );
        public string IsHere
        {
            get
            {
                return GetValue(IsHereProperty) as string;
            }
            set
            {
                SetValue(IsHereProperty, value);
            }
        }
        public static readonly DependencyProperty IsFreeProperty =
        DependencyProperty.Register("IsFree", typeof(string), typeof(WorkingArea),
        new FrameworkPropertyMetadata(new PropertyChangedCallback(
                    (d, e) =>
                    {
                        var wa = d as WorkingArea;
                        // A non-free area shows the lock unless the current user manages it.
                        // ManagerID is read when this runs, so if ManagerID is set after IsFree,
                        // the lock is not re-evaluated.
                        if (e.NewValue.ToString().ToLower() != "true")
                        {
                            wa.imgLock.Visibility = Visibility.Visible;
                            if (wa.ManagerID == GlobalData.UserID)
                            {
                                wa.imgLock.Visibility = Visibility.Hidden;
                                // The current user's own area gets the same caption that the
                                // ManagerID callback gives to unmanaged or self-managed areas.
                                wa.btnGoto.Content = "前往";
                            }
                        }
                        else
                        {
                            wa.imgLock.Visibility = Visibility.Hidden;
                        }
                    }
                ))
            );
        public string IsFree
        {
            get
            {
                return GetValue(IsFreeProperty) as string;
            }
            set
            {
                SetValue(IsFreeProperty, value);
            }
        }

        public static readonly DependencyProperty ManagerIDProperty =
        DependencyProperty.Register("ManagerID", typeof(string), typeof(WorkingArea),
        new FrameworkPropertyMetadata(new PropertyChangedCallback(
                    (d, e) =>
                    {
                        var wa = d as WorkingArea;
                        // Convert.ToString turns a null new value into an empty string, which is
                        // handled like an unmanaged area.
                        string managerID = Convert.ToString(e.NewValue);
                        // Example: ManagerID "7" with UserID "7" gives "前往", while ManagerID "7"
                        // with UserID "3" gives "申请前往". The same rule is repeated in
                        // BtnGoto_Click.
                        if (!string.IsNullOrEmpty(managerID) && managerID != GlobalData.UserID)
                            wa.btnGoto.Content = "申请前往";
                        else
                            wa.btnGoto.Content = "前往";
                    }
                ))
            );
        public string ManagerID
        {
            get
            {
                return GetValue(ManagerIDProperty) as string;
            }
            set
            {
                SetValue(ManagerIDProperty, value);
            }
        }

        /// <summary>
        /// The change callback is empty, so setting AreaID has no visual effect.
        /// </summary>
        public static readonly DependencyProperty AreaIDProperty =
        DependencyProperty.Register("AreaID", typeof(string), typeof(WorkingArea),
        new FrameworkPropertyMetadata(new PropertyChangedCallback(
                    (d, e) =>
                    {
                    }
                ))
            );
        public string AreaID
        {
            get
            {
                return GetValue(AreaIDProperty) as string;
            }
            set
            {
                SetValue(AreaIDProperty, value);
            }
        }

        public static readonly DependencyProperty AreaNameProperty =
        DependencyProperty.Register("AreaName", typeof(string), typeof(WorkingArea),
        new FrameworkPropertyMetadata(new PropertyChangedCallback(
                    (d, e) =>
                    {
                        var wa = d as WorkingArea;
                        // The name is copied into the text block only on change. Assigning the
                        // same value again does not fire this callback.
                        wa.txtAreaName.Text = e.NewValue.ToString();
                    }
                ))
            );
        public string AreaName
        {
            get
            {
                return GetValue(AreaNameProperty) as string;
            }
            set
            {
                SetValue(AreaNameProperty, value);
            }
        }

        public static readonly DependencyProperty ImageSourceProperty =
        DependencyProperty.Register("ImageSource", typeof(string), typeof(WorkingArea),
        new FrameworkPropertyMetadata(new PropertyChangedCallback(
            ImageSourceChanged
                ))
            );
        /// <summary>
        /// Resolves the image through FileCache.ImageCache5 under the work-area image category. The
        /// image is applied in that method's callback rather than assigned directly.
        /// </summary>
        static void ImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or empty path is skipped, so the current image stays in place.
            if (!string.IsNullOrEmpty(Convert.ToString(e.NewValue)))
            {
                FileCache.ImageCache5(e.NewValue.ToString(), FileCache.ImageType.WorkAreaImages,
                    imgSource =>
                    {
                        // A null result from the cache also leaves the current image unchanged.
                        if (imgSource != null)
                            (d as WorkingArea).imgArea.Source = imgSource;
                    }
                );
            }
        }
        public string ImageSource
        {
            get
            {
                return GetValue(ImageSourceProperty) as string;
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }
        public WorkingArea()
        {
            InitializeComponent();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover styling changes the border, the name colour and the font size, and zooms the
            // image to 110%.
            bArea.BorderThickness = new Thickness(2);
            txtAreaName.Foreground = new BrushConverter().ConvertFromString("#1282F1") as Brush;
            txtAreaName.FontSize = 16;
            ScaleAnimation(imgScale, 1.1);
            // The go-to mask appears only when the user is not already in this area, so the
            // current area offers no go-to action on hover.
            if (IsHere.ToLower() == "true")
                gridGotoMask.Visibility = Visibility.Hidden;
            else
                gridGotoMask.Visibility = Visibility.Visible;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            bArea.BorderThickness = new Thickness(0);
            gridGotoMask.Visibility = Visibility.Hidden;
            txtAreaName.Foreground = new BrushConverter().ConvertFromString("#333333") as Brush;
            txtAreaName.FontSize = 14;
            // Returns the image to full size in 0.2 seconds, quicker than the default 0.4 used for
            // zooming in.
            ScaleAnimation(imgScale, 1, 0.2);
        }

        private void BtnGoto_Click(object sender, RoutedEventArgs e)
        {
            string areaStatus = "free";

            // The area is "lock" only when another user manages it. An empty ManagerID or the
            // user's own ID gives "free".
            if (!string.IsNullOrEmpty(ManagerID) && ManagerID != GlobalData.UserID)
            {
                areaStatus = "lock";
            }
            else
            {
                areaStatus = "free";
            }
            // The AreaID field is filled from the element's Uid, not from the AreaID dependency
            // property.
            string JsonStr = JsonConvert.SerializeObject(new { AreaID = this.Uid, IsLock = areaStatus });
            //信息交互状态
            OfficeSceneManager.Instance.SentMessage(1003, JsonStr);

            (Window.GetWindow(this) as Window).Close();
        }

        private void ScaleAnimation(ScaleTransform scale, double to, double du = 0.4)
        {
            // Both animations set only To, so each starts from the current scale. This lets a
            // hover that reverses mid-animation continue smoothly. BeginAnimation replaces any
            // animation already running on that axis.
            scale.BeginAnimation(ScaleTransform.ScaleXProperty,
                new DoubleAnimation()
                {
                    To = to,
                    Duration = TimeSpan.FromSeconds(du)
                }
            );
            // The Y axis gets the same target and duration as X, so the image scales uniformly.
            scale.BeginAnimation(ScaleTransform.ScaleYProperty,
                new DoubleAnimation()
                {
                    To = to,
                    Duration = TimeSpan.FromSeconds(du)
                }
            );
        }
    }
}
