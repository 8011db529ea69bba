/*
 * Lists the names of all video input devices in cbCamera when the window loads and selects the
 * first one. On confirm, the selected name is stored in CameraName and DialogResult is set to
 * true. If no device is found, it shows a message and closes with DialogResult false.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// CameraSelection.xaml 的交互逻辑
    /// </summary>
    public partial class CameraSelection : Window
    {
        public CameraSelection()
        {
            InitializeComponent();
            this.Loaded += CameraSelection_Loaded;
        }

        public string CameraName { get; set; }


        private void CameraSelection_Loaded(object sender, RoutedEventArgs e)
        {
            FilterInfoCollection filterInfos = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (filterInfos.Count > 0)
            {
                List<string> camers = new List<string>();
                foreach (FilterInfo info in filterInfos)
                {
                    camers.Add(info.Name);
                }
                if (camers.Count > 0)
                {
                    cbCamera.ItemsSource = camers;
                    cbCamera.SelectedIndex = 0;
                }
            }
            else
            {
                MessageBox.Show("没有检测到摄像头设备，请连接摄像头。", "提示");
                // False makes ShowDialog return false, so the caller can tell that no camera was
                // chosen.
                this.DialogResult = false;
                this.Close();

            }

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // ItemsSource is a list of strings, so SelectedValue is the device's display name
            // itself, not its moniker string.
            this.CameraName = cbCamera.SelectedValue.ToString();
            DialogResult = true;
        }
    }
}
