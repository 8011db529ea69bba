/*
 * Shows an image and, when flag is "2" and the image is large, sizes it to fill a 1920-wide or
 * 1080-high view and lets the user drag it along its long axis to choose the visible part. On
 * load, the source's pixel size picks the layout and sets isMovingX or isMovingY. Mouse down
 * records the pointer and the current imgTrans offset. Each move while the button is held turns
 * the pointer's travel into a new offset clamped to the image's edges. Confirm renders canvasImg
 * to the save path as a PNG and closes with a true DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// ImagePreview.xaml 的交互逻辑
    /// </summary>
    public partial class ImagePreview : Window
    {
        /// <summary>
        /// pt is the latest pointer position, pt1 is the pointer at mouse down, and pt2 is the
        /// imgTrans offset at mouse down.
        /// </summary>
        Point pt, pt1, pt2;
        /// <summary>
        /// isMoving is true between mouse down and mouse up. isMovingX and isMovingY say which axes
        /// may pan, and they stay false unless the flag "2" layout chose panning.
        /// </summary>
        bool isMoving, isMovingX, isMovingY;
        string originImage;
        string saveImage;
        string flag;
        public ImagePreview(string imgSource, string imgSave, string flag, int imgW = 1920, int imgH = 1080)
        {
            InitializeComponent();
            originImage = imgSource;
            saveImage = imgSave;
            this.flag = flag;
            this.Loaded += ImagePreview_Loaded;
        }

        private void ImagePreview_Loaded(object sender, RoutedEventArgs e)
        {
            img.Source = new BitmapImage(new Uri(originImage, UriKind.RelativeOrAbsolute));
            // The pixel size is read with System.Drawing, and the image is disposed at once so the
            // file is not kept open.
            System.Drawing.Image bmp = System.Drawing.Image.FromFile(originImage);
            double sourceW = bmp.Width;
            double sourceH = bmp.Height;
            bmp.Dispose();
            if (flag == "2")
            {
                // A landscape image at least 1920 wide is scaled to 1080 high. Above a 1.78 aspect
                // ratio it is wider than the view and pans sideways, e.g. 3840x1080 gives 3.56 and
                // a 3840 width. 1920x1080 gives 1.777…, so it is fixed at 1920 wide with no
                // panning.
                if (sourceW >= 1920 && sourceW > sourceH)
                {
                    img.Height = 1080;
                    img.Width = sourceW / sourceH * 1080;
                    isMovingY = false;
                    if ((sourceW / sourceH) > 1.78)
                    {
                        isMovingX = true;
                        img.Width = sourceW / sourceH * 1080;
                        txtHint.Visibility = Visibility.Visible;
                        txtDirection.Text = "左右";
                        canvasImg.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        img.Width = 1920;
                        isMovingX = false;
                        txtHint.Visibility = Visibility.Hidden;
                    }
                }
                else if (sourceH >= 1920 && sourceH > sourceW)
                {
                    img.Height = sourceH / sourceW * 1920;
                    img.Width = 1920;
                    isMovingY = true;
                    isMovingX = false;
                    txtHint.Visibility = Visibility.Visible;
                    txtDirection.Text = "上下";
                    canvasImg.Cursor = Cursors.Hand;
                }
                else
                {
                    isMovingY = false;
                    isMovingX = false;
                    txtHint.Visibility = Visibility.Hidden;
                }
                // Every layout starts with the image's top-left corner at the canvas origin.
                imgTrans.X = 0;
                imgTrans.Y = 0;
            }
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMoving)
            {
                pt = e.GetPosition(canvasImg);
                if (isMovingX)
                {
                    // The new offset is the start offset plus the pointer's travel, kept between
                    // canvas width minus image width and 0. For example, a 1920 canvas and a 3840
                    // image allow -1920 to 0, so the image edge never moves inside the canvas.
                    imgTrans.X = pt2.X - (pt1.X - pt.X);
                    if (imgTrans.X > 0)
                    {
                        imgTrans.X = 0;
                    }
                    else if (imgTrans.X < (canvasImg.Width - img.Width))
                    {
                        imgTrans.X = (canvasImg.Width - img.ActualWidth);
                    }
                }
                if (isMovingY)
                {
                    // The same rule applies vertically, with the offset kept between canvas height
                    // minus image height and 0.
                    imgTrans.Y = pt2.Y - (pt1.Y - pt.Y);
                    if (imgTrans.Y > 0)
                    {
                        imgTrans.Y = 0;
                    }
                    else if (imgTrans.Y < (canvasImg.Height - img.ActualHeight))
                    {
                        imgTrans.Y = (canvasImg.Height - img.ActualHeight);
                    }                    
                }
            }
        }

        private void CanvasImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isMoving = true;
            // Storing both start points lets each move work from where the drag began rather than
            // adding up small steps.
            pt1 = e.GetPosition(canvasImg);
            pt2.X = imgTrans.X;
            pt2.Y = imgTrans.Y;
        }

        private void CanvasImg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isMoving = false;
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The capture includes the current imgTrans offset, so the saved image shows the part
            // the user dragged into view.
            SaveToImage(canvasImg, saveImage);
            this.DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region 渲染视频或图片
        public static void SaveToImage(FrameworkElement ele, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            try
            {
                // The element is rendered directly. The PNG is sized by its set Width and Height
                // at 96 DPI, an existing file is overwritten, and errors are logged rather than
                // passed on.
                using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                {
                    var rtb = new RenderTargetBitmap((int)ele.Width, (int)ele.Height, 96, 96, PixelFormats.Pbgra32);
                    rtb.Render(ele);
                    PngBitmapEncoder crop = new PngBitmapEncoder();
                    crop.Frames.Add(BitmapFrame.Create(rtb));
                    crop.Save(stream);
                    stream.Close();
                }
            }
            catch (Exception e)
            {
                Universals.LogHelper.WriteErrorLog("SaveToImage",e);
            }
        }
        #endregion
    }
}
