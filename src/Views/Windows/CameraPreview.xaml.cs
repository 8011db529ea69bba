/*
 * Shows a live preview from the first video input device, lets the user freeze one frame, and
 * writes that frame to the path given to the constructor. On load, FramePreview picks the first
 * device and its first capability, sizes formsHost to 1080 units high at the frame's aspect ratio,
 * and starts videoPlayer; if there is no device, it closes the window. The capture button switches
 * modes through its Tag: taking a shot calls GetVideoFrame, which saves the frame, shows it in
 * imgPreview, and then renders canvasFrame over the same file through SaveToImage, while retaking
 * restarts the player. Confirm and cancel both stop and dispose the player.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// CameraPreview.xaml 的交互逻辑
    /// </summary>
    public partial class CameraPreview : Window
    {
        /// <summary>
        /// With this constructor saveImage stays null, so GetVideoFrame skips saving and the
        /// preview image is never filled.
        /// </summary>
        public CameraPreview()
        {
            InitializeComponent();
            this.Loaded += CameraPreview_Loaded;
        }

        public CameraPreview(string imgSave)
        {
            InitializeComponent();
            // This one path is first the JPEG target and then the final rendered output.
            saveImage = imgSave;
            this.Loaded += CameraPreview_Loaded;

        }

        /// <summary>
        /// 保存相片路径
        /// </summary>
        private string saveImage;

        /// <summary>
        /// Runs once the window is loaded, so formsHost exists and can be resized before the stream
        /// starts.
        /// </summary>
        private void CameraPreview_Loaded(object sender, RoutedEventArgs e)
        {
            //视频流预览
            FramePreview();
            formsHost.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 拍照确认按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it, but the lines
            // after it still run and release the camera.
            this.DialogResult = true;
            videoPlayer.Stop();
            videoPlayer.Dispose();
        }

        /// <summary>
        /// 取消拍照
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            videoPlayer.Stop();
            videoPlayer.Dispose();
            this.Close();
        }

        /// <summary>
        /// 录像，重新拍摄按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnFrame_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the current mode: "frame" means live preview, and any other value
            // means a photo is shown and the click retakes it.
            var btn = sender as Button;
            //判断当前命令
            if (btn.Tag.ToString() == "frame")
            {
                //隐藏摄像头捕捉界面,设置相片背景
                formsHost.Visibility = Visibility.Hidden;
                btnConfirm.Visibility = Visibility.Visible;
                // The frame is grabbed before the player stops, because GetCurrentVideoFrame reads
                // from the running player.
                btn.Tag = "reframe";
                btn.Content = "重拍";
                //请求捕捉相片
                GetVideoFrame();
                //停止摄像头捕捉线程
                videoPlayer.Stop();
            }
            else
            {
                //设置界面显示摄像头捕捉界面
                formsHost.Visibility = Visibility.Visible;
                btnConfirm.Visibility = Visibility.Hidden;
                btn.Tag = "frame";
                btn.Content = "拍照";
                //请求继续捕捉图像
                videoPlayer.Start();
            }
        }

        private FilterInfoCollection filterInfos;

        private VideoCaptureDevice videoCapture;

        /// <summary>
        /// 获取摄像头视频流
        /// </summary>
        private void FramePreview()
        {
            //遍历视频驱动
            filterInfos = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (filterInfos.Count > 0)
            {
                videoCapture = new VideoCaptureDevice(filterInfos[0].MonikerString);
                videoCapture.VideoResolution = videoCapture.VideoCapabilities[0];

                double ratio;
                // For a 1280x720 capability, ratio is 1.777…, so the host becomes 1920 by 1080 and
                // keeps the camera's shape.
                ratio = (double)videoCapture.VideoResolution.FrameSize.Width / (double)videoCapture.VideoResolution.FrameSize.Height;
                formsHost.Width = 1080 * ratio;
                formsHost.Height = 1080;
                
                videoPlayer.VideoSource = videoCapture;
                videoPlayer.Start();
            }
            else
            {
                btnConfirm.Visibility = Visibility.Hidden;
                MessageBox.Show(@"无法连接摄像头。", @"提示");
                // Closing inside Loaded ends the dialog before the user can act, and confirm stays
                // hidden.
                this.Close();

            }
        }

        /// <summary>
        /// 捕获视频流图像
        /// </summary>
        private void GetVideoFrame()
        {
            // videoCapture is only assigned when FramePreview found a device.
            if (videoCapture != null )
            {
                Bitmap bitmap = videoPlayer.GetCurrentVideoFrame();
                if (!String.IsNullOrEmpty(saveImage))
                {
                    try
                    {
                        // The raw frame is written as JPEG first, so it can be reloaded as a WPF
                        // image for the canvas.
                        bitmap.Save(saveImage, System.Drawing.Imaging.ImageFormat.Jpeg);
                        bitmap.Dispose();
                        imgPreview.Source = null;
                        //载入图片
                        if (System.IO.File.Exists(saveImage))
                        {
                            var bi3 = Task<BitmapImage>.Factory.StartNew(() =>
                            {
                                BitmapImage bitmapImage = new BitmapImage();
                                bitmapImage.BeginInit();
                                // OnLoad decodes every pixel during EndInit, so the MemoryStream
                                // can be disposed right after and the file is not held open, which
                                // lets SaveToImage overwrite it.
                                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                using (Stream ms = new MemoryStream(System.IO.File.ReadAllBytes(saveImage)))
                                {
                                    bitmapImage.StreamSource = ms;
                                    bitmapImage.EndInit();
                                    //冻结之后，才可以跨线程访问
                                    bitmapImage.Freeze();
                                }
                                return bitmapImage;
                            });
                            // Wait blocks the UI thread until the load finishes, and Freeze is
                            // what allows the image built on the worker thread to be used here.
                            bi3.Wait();
                            //显示到界面上
                            imgPreview.Source = bi3.Result;

                            //保存画布图像
                            canvasFrame.UpdateLayout();
                            // UpdateLayout makes sure imgPreview is drawn first; the render then
                            // replaces the JPEG at saveImage with PNG-encoded bytes under the same
                            // name.
                            SaveToImage(canvasFrame, saveImage);


                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while saving or loading is logged and hides confirm, so a
                        // failed shot cannot be accepted.
                        Universals.LogHelper.WriteErrorLog("GetVideoFrame", ex);
                        btnConfirm.Visibility = Visibility.Hidden;
                        MessageBox.Show(@"拍照失败！", @"异常");
                    }
                }
            }
            else
            {
                btnConfirm.Visibility = Visibility.Hidden;
                MessageBox.Show(@"拍照失败！", @"异常");
            }
        }

        /// <summary>
        /// 保存画布到图片
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="fileName"></param>
        private void SaveToImage(FrameworkElement ele, string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }
            // FileMode.Create truncates an existing file, which is how the earlier JPEG is
            // replaced.
            using (FileStream outStream = new FileStream(fileName, FileMode.Create))
            {
                // The size comes from the element's Width and Height properties at 96 DPI, so one
                // pixel matches one device-independent unit.
                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)ele.Width, (int)ele.Height, 96d, 96d, PixelFormats.Pbgra32);
                bitmap.Render(ele);
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(outStream);
                outStream.Close();
            }
        }
    }
}
