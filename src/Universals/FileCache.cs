/*
 * Loads images by URL and keeps each download as a file named by the URL's MD5, in a folder per
 * ImageType, so later calls read the file instead of the network. ImageCache works synchronously
 * and returns null after logging any error. ImageCache5 runs ImageCache on a pool thread and hands
 * the result to the callback through the application dispatcher.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace HomeWorking.Universals
{
    /// <summary>
    /// 网络图片缓存：每个地址下载一次，存于用户数据目录下按类型分的文件夹
    /// </summary>
    public static class FileCache
    {
        public enum ImageType
        {
            Avatars,
            WorkAreaImages
        }

        /// <summary>
        /// The image at the URL, or null when it can't be had.
        /// </summary>
        public static ImageSource ImageCache(string url, ImageType type)
        {
            try
            {
                string dir = Path.Combine(Utility.AppDataBaseDir, "Images", type.ToString());
                Directory.CreateDirectory(dir);
                // Hashing gives a fixed-length file name without characters that paths reject,
                // whatever the URL contains.
                string file = Path.Combine(dir, CryptoService.GetMd5Hash(url));
                byte[] data;
                if (File.Exists(file))
                {
                    data = File.ReadAllBytes(file);
                }
                else
                {
                    using (WebClient client = new WebClient())
                    {
                        data = client.DownloadData(url);
                    }
                    // The file is written only after the whole download has returned, so a failed
                    // download caches nothing.
                    File.WriteAllBytes(file, data);
                }

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes everything at EndInit, so the image no longer reads from the
                // stream afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                // Freezing lets the image be used on threads other than the one that built it.
                // ImageCache5 needs this because it builds the image on a pool thread and uses it
                // on the UI thread.
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("ImageCache " + url, ex);
                return null;
            }
        }

        /// <summary>
        /// Loads the image off the UI thread and hands it, or null, to the callback on the UI
        /// thread.
        /// </summary>
        public static void ImageCache5(string url, ImageType type, Action<ImageSource> callback)
        {
            // The dispatcher is captured before the task starts, and the callback is queued on it
            // with the image, which may be null.
            var dispatcher = Application.Current.Dispatcher;
            Task.Run(() =>
            {
                ImageSource image = ImageCache(url, type);
                dispatcher.BeginInvoke(callback, image);
            });
        }
    }
}
