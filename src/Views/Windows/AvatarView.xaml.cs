/*
 * A window that shows one avatar image, preferring a file in the roaming media folder and
 * otherwise fetching it through FileCache from an HTTP address.
 */
using HomeWorking.Universals;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// AvatarView.xaml 的交互逻辑
    /// </summary>
    public partial class AvatarView : Window
    {
        private string httpUrl;
        private string localUrl;
        public AvatarView()
        {
            InitializeComponent();
        }

        public AvatarView(string imgHttpUrl, string imgLocalUrl)
        {
            InitializeComponent();
            this.httpUrl = imgHttpUrl;
            this.localUrl = imgLocalUrl;
            // Loading waits for the Loaded event, and the parameterless constructor does not hook
            // it, so a window built that way shows no image.
            this.Loaded += AvatarView_Loaded;
        }

        private void AvatarView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(localUrl))
            {
                var bitmap = new BitmapImage ();
                bitmap.BeginInit ();
                // OnLoad reads the whole file during EndInit, so the file is not kept open after
                // decoding.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(Utility.RoamingMediaDir+ @"\" + localUrl, UriKind.Absolute);
                bitmap.EndInit ();
                imgAvatar.Source = bitmap;
            }
            else
            {
                // When both addresses are null or empty, the image source is left unchanged.
                if(!String.IsNullOrEmpty(httpUrl))
                    imgAvatar.Source = FileCache.ImageCache(httpUrl, FileCache.ImageType.Avatars);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
