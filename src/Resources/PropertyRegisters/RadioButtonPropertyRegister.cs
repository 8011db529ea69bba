/*
 * Registers three attached properties for radio buttons: ImageSource for the unchecked image,
 * CheckedImage for the checked one, and a string property Content1. XAML reaches them through the
 * static Get/Set pairs, and each getter returns the stored value cast with as, giving null when
 * null is stored.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace HomeWorking.Resources.PropertyRegisters
{
    public class RadioButtonPropertyRegister : DependencyObject
    {
        /// <summary>
        /// As in the other registers, the default is a single empty BitmapImage shared by all
        /// objects that do not set it.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.RegisterAttached("ImageSource", typeof(BitmapImage), typeof(RadioButtonPropertyRegister), new FrameworkPropertyMetadata(new BitmapImage(), FrameworkPropertyMetadataOptions.None));
        /// <summary>
        /// 非选中类型图片
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static BitmapImage GetImageSource(DependencyObject obj)
        {
            return obj.GetValue(ImageSourceProperty) as BitmapImage;
        }

        public static void SetImageSource(DependencyObject obj, BitmapImage value)
        {
            obj.SetValue(ImageSourceProperty, value);
        }


        /// <summary>
        /// Registered with RadioButtonPropertyRegister as owner, so this is a separate property
        /// from CheckBoxPropertyRegister.CheckedImage despite the same name.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty = DependencyProperty.RegisterAttached("CheckedImage", typeof(BitmapImage), typeof(RadioButtonPropertyRegister), new FrameworkPropertyMetadata(new BitmapImage(), FrameworkPropertyMetadataOptions.None));
        /// <summary>
        /// 选中状态图片
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static BitmapImage GetCheckedImage(DependencyObject obj)
        {
            return obj.GetValue(CheckedImageProperty) as BitmapImage;
        }

        public static void SetCheckedImage(DependencyObject obj, BitmapImage value)
        {
            obj.SetValue(CheckedImageProperty, value);
        }


        /// <summary>
        /// Registered without metadata, so its default value is null and GetContent1 returns null
        /// until it is set.
        /// </summary>
        public static readonly DependencyProperty Content1Property = DependencyProperty.RegisterAttached("Content1", typeof(string), typeof(RadioButtonPropertyRegister));
        /// <summary>
        /// content
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetContent1(DependencyObject obj)
        {
            return obj.GetValue(Content1Property) as string;
        }

        public static void SetContent1(DependencyObject obj, string value)
        {
            obj.SetValue(Content1Property, value);
        }
    }
}
