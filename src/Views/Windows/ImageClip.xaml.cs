/*
 * Lets the user slide a highlighted frame over an image and save the framed part as a PNG. The
 * constructor fixes the frame size and stores the source and target paths. On load the image goes
 * into imgBrush and the frame is centred. While the left button is held over canvasMagnifier, each
 * move shifts the frame and MagnifierBrush.Viewbox to the same spot. Confirm hides the frame's
 * stroke, renders the frame through SaveToImage and closes with a true DialogResult.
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
    /// ImageClip.xaml 的交互逻辑
    /// </summary>
    public partial class ImageClip : Window
    {
        string originImage;
        string saveImage;
        string flag;
        /// <summary>
        /// Set by left button down and cleared by left button up on canvasMagnifier; mouse moves do
        /// nothing while it is false.
        /// </summary>
        bool canMove;
        double zeroV;
        public ImageClip(string imgSource,string imgSave,string flag,int imgW=1920,int imgH=1080)
        {
            InitializeComponent();
            originImage = imgSource;
            saveImage = imgSave;
            this.flag = flag;
            // SaveToImage reads Width and Height rather than ActualWidth, so these explicit sizes
            // also set the pixel size of the saved PNG.
            rectVisual.Width = imgW;
            rectVisual.Height = imgH;
            this.Loaded += ImageClip_Loaded;
        }

        private void ImageClip_Loaded(object sender, RoutedEventArgs e)
        {
            imgBrush.ImageSource = new BitmapImage(new Uri(originImage, UriKind.RelativeOrAbsolute));
            var bigW = rectVisual.ActualWidth;
            var bigH = rectVisual.ActualHeight;
            // A wide frame is centred vertically in a 1080-high area, e.g. 1920x800 gives divH
            // (1080-800)/2 = 140. A square frame is centred horizontally in 1920, e.g. 1080x1080
            // gives divW 420. Other shapes are not repositioned here.
            if (bigW > bigH)
            {
                var divH = (1080 - bigH) / 2;
                var rect = new Rect(0, divH, bigW, bigH);
                MagnifierBrush.Viewbox = rect;
                rectVisual.SetValue(Canvas.TopProperty, divH);
            }
            else if(bigW == bigH)
            {
                var divW = (1920 - bigW) / 2;
                var rect = new Rect(divW, 0, bigW, bigH);
                MagnifierBrush.Viewbox = rect;
                rectVisual.SetValue(Canvas.LeftProperty, divW);
            }
        }

        private void CanvasMagnifier_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            canMove = true;
        }

        private void CanvasMagnifier_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            canMove = false;
        }

        private void CanvasMagnifier_MouseMove(object sender, MouseEventArgs e)
        {
            if (canMove)
            {
                double imgW = gridRoot.ActualWidth;
                double imgH = gridRoot.ActualHeight;
                Point pt = e.GetPosition(canvasMagnifier);
                var bigW = rectVisual.ActualWidth;
                var bigH = rectVisual.ActualHeight;
                double topV = 0;
                // Keeps the frame inside gridRoot vertically with the pointer at its centre. With
                // gridRoot 1080 high and the frame 800 high, pt.Y 100 gives 0, pt.Y 1000 gives 280
                // and pt.Y 600 gives 200.
                if (pt.Y - rectVisual.ActualHeight / 2 < 0)
                {
                    topV = 0;
                }
                else if (pt.Y + rectVisual.ActualHeight / 2 > gridRoot.ActualHeight)
                {
                    topV = gridRoot.ActualHeight - rectVisual.ActualHeight;
                }
                else
                {
                    topV = pt.Y - rectVisual.ActualHeight / 2;
                }

                if (bigW > bigH)
                {
                    var rect = new Rect(0, topV, bigW, bigH);
                    MagnifierBrush.Viewbox = rect;
                    rectVisual.SetValue(Canvas.TopProperty, topV);
                }
                else if (bigW == bigH)
                {
                    // For a square frame the viewbox is capped at 1080 on each side and centred on
                    // the pointer's X, and the frame moves so its centre stays under the pointer.
                    if (bigW > 1080)
                    {
                        bigW = 1080;
                        bigH = 1080;
                    }
                    var rect = new Rect(pt.X - bigW / 2, 0, bigW, bigH);
                    MagnifierBrush.Viewbox = rect;
                    rectVisual.SetValue(Canvas.LeftProperty, pt.X - rectVisual.ActualWidth / 2);
                }
            }
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The stroke is removed first so the border is not drawn into the saved image.
            rectVisual.StrokeThickness = 0;
            rectVisual.Stroke = Brushes.Transparent;
            SaveToImage(rectVisual, saveImage);
            // Setting DialogResult also closes the window, and ShowDialog returns true.
            this.DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region 渲染视频或图片
        public static void SaveToImage(FrameworkElement ele, string fileName)
        {
            // A null or empty path writes nothing.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            try
            {
                DrawingVisual dv = new DrawingVisual();

                using (DrawingContext dc = dv.RenderOpen())
                {
                    // Drawing the element through an unstretched VisualBrush into a rectangle at
                    // the origin puts its content at 0,0 in the bitmap, sized by its Width and
                    // Height.
                    VisualBrush vb = new VisualBrush(ele);                    
                    vb.Stretch = Stretch.None;
                    dc.DrawRectangle(vb, null, new Rect(0, 0, ele.Width, ele.Height));//根据控件大小截取图片
                    dc.Close();
                };

                // FileMode.Create overwrites any existing file. Failures here or in rendering are
                // logged below and are not passed on to the caller.
                using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                {
                    // The bitmap is 96 DPI with premultiplied alpha, and its size truncates the
                    // element's Width and Height to whole pixels.
                    var rtb = new RenderTargetBitmap((int)ele.Width, (int)ele.Height, 96, 96, PixelFormats.Pbgra32);
                    rtb.Render(dv);
                    var crop = new PngBitmapEncoder();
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
