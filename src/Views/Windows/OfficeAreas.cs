/*
 * Shows two lists from the shared AreaInfoViewModel, office areas and meeting rooms, one at a
 * time. The flag given to the constructor chooses the first tab. Border_MouseLeftButtonDown styles
 * the two tab borders, switches the lists and records the selected border in clickBorder; the
 * hover handlers skip that border so its highlight stays. MainMenu_Click also switches the lists
 * and sets the title text. Both the loader and MainMenu_Click center the grid when the visible
 * list has more than one item.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using HomeWorking.Universals;
using HomeWorking.ViewModels;
using System.Windows.Controls;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// OfficeAreas.xaml 的交互逻辑
    /// </summary>
    public partial class OfficeAreas : Window
    {
        /// <summary>
        /// "sWork" opens on the office tab and "sMeeting" on the meeting tab; any other value
        /// selects neither tab on load.
        /// </summary>
        public string flag = string.Empty;
        public OfficeAreas(string flag = "sWork")
        {
            InitializeComponent();

            aivm = AreaInfoViewModel.Instance;
            Loaded += OfficeAreas_Loaded;
            this.flag = flag;
        }

        AreaInfoViewModel aivm;
        /// <summary>
        /// The tab border now selected; the hover handlers leave it unchanged.
        /// </summary>
        Border clickBorder;

        private void OfficeAreas_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext is set before both lists load, so the bindings see the view-model's
            // collections.
            this.DataContext = aivm;
            aivm.GetAreaInfos();
            aivm.GetMeetingAreaInfos();

            if (flag == "sWork")
            {
                // The click handler is reused with null event args; it reads only the sender's
                // Tag, so null is accepted.
                Border_MouseLeftButtonDown(bOffice, null);
                lvAreas.Visibility = Visibility.Visible;
            }
            else if (flag == "sMeeting")
            {
                Border_MouseLeftButtonDown(bMeeting, null);
                lvMeetingRooms.Visibility = Visibility.Visible;
            }
            aivm.SetCurrentArea(GlobalData.CurrentLocation);
            // Example: with two meeting rooms and flag "sMeeting" the count is 2 and the grid is
            // centered; with one room, zero, or a null list the test is false and it aligns left.
            if ((flag == "sMeeting" ? aivm.MeetingAreaInfos : aivm.AreaInfos)?.Count > 1)
            {
                gridArea.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                gridArea.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Copies the wheel event with the same device, timestamp and delta and raises it as a
            // MouseWheel event on the ListView; the original event is not marked handled.
            var arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };

            (sender as ListView).RaiseEvent(arg);
        }

        /// <summary>
        /// 切换办公区与会议室列表
        /// </summary>
        private void MainMenu_Click(object sender, RoutedEventArgs e)
        {
            // Only the tags "meeting" and "office" are acted on; any other tag changes nothing,
            // and the tab border styling is not updated here.
            var tag = (e.Source as RadioButton).Tag.ToString();
            if (tag == "meeting")
            {
                txtAreaName.Text = "会议室";
                lvMeetingRooms.Visibility = Visibility.Visible;
                lvAreas.Visibility = Visibility.Collapsed;
                // A null list gives a null count, which fails the test, so alignment falls back to
                // Left, as on load.
                if (aivm.MeetingAreaInfos?.Count > 1)
                {
                    gridArea.HorizontalAlignment = HorizontalAlignment.Center;
                }
                else
                {
                    gridArea.HorizontalAlignment = HorizontalAlignment.Left;
                }
            }
            else if (tag == "office")
            {
                txtAreaName.Text = "办公区";
                lvMeetingRooms.Visibility = Visibility.Collapsed;
                lvAreas.Visibility = Visibility.Visible;
                if (aivm.AreaInfos?.Count > 1)
                {
                    gridArea.HorizontalAlignment = HorizontalAlignment.Center;
                }
                else
                {
                    gridArea.HorizontalAlignment = HorizontalAlignment.Left;
                }
            }
        }

        /// <summary>
        /// 窗口鼠标左键按下移动
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch
            {
            }
        }

        private void BtnMini_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            var border = sender as Border;
            if (clickBorder != border)
            {
                // Light gray hover fill, shown only on the border that is not selected.
                border.Background = new SolidColorBrush(Color.FromRgb(204, 204, 204));
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            var border = sender as Border;
            if (clickBorder != border)
            {
                // A new SolidColorBrush has the default, fully transparent color, which clears the
                // hover fill.
                border.Background = new SolidColorBrush();
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tag "0" selects the office tab and "1" the meeting tab; other tags do nothing.
            var tag = (sender as Border).Tag.ToString();
            if (tag == "0")
            {
                // The selected tab gets a blue fill, the checked image and white text; the other
                // gets a transparent fill, the unchecked image and dark gray text.
                bOffice.Background = new SolidColorBrush(Color.FromRgb(18,130,241));
                imgOffice.Source = this.FindResource("office_rooms_checked") as ImageSource;
                tbOffice.Foreground = new SolidColorBrush(Colors.White);
                bMeeting.Background = new SolidColorBrush();
                imgMeeting.Source = this.FindResource("meeting_rooms_unchecked") as ImageSource;
                tbMeeting.Foreground = new SolidColorBrush(Color.FromRgb(51,51,51));
                lvMeetingRooms.Visibility = Visibility.Collapsed;
                lvAreas.Visibility = Visibility.Visible;
                // Recording the selection here keeps the hover handlers from repainting the
                // selected tab.
                clickBorder = bOffice;
            }
            else if (tag == "1")
            {
                bOffice.Background = new SolidColorBrush();
                imgOffice.Source = this.FindResource("office_rooms_unchecked") as ImageSource;
                tbOffice.Foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                bMeeting.Background = new SolidColorBrush(Color.FromRgb(18, 130, 241));
                imgMeeting.Source = this.FindResource("meeting_rooms_checked") as ImageSource;
                tbMeeting.Foreground = new SolidColorBrush(Colors.White);
                lvMeetingRooms.Visibility = Visibility.Visible;
                lvAreas.Visibility = Visibility.Collapsed;
                clickBorder = bMeeting;
            }
        }
    }
}
