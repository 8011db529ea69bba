/*
 * Registers CheckedImage and UncheckedImage as attached BitmapImage properties so a check box
 * style can pick an image per state; each static Get/Set pair is what XAML calls for the attached
 * syntax.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace HomeWorking.Resources.PropertyRegisters
{
    public class CheckBoxPropertyRegister : DependencyObject
    {
        /// <summary>
        /// FrameworkPropertyMetadataOptions.None means a change does not by itself invalidate
        /// layout or rendering, and the shared empty BitmapImage default is returned until a value
        /// is set.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty = DependencyProperty.RegisterAttached("CheckedImage", typeof(BitmapImage), typeof(CheckBoxPropertyRegister), new FrameworkPropertyMetadata(new BitmapImage(), FrameworkPropertyMetadataOptions.None)); public static BitmapImage GetCheckedImage(DependencyObject obj)
        {
            return obj.GetValue(CheckedImageProperty) as BitmapImage;
        }

        public static void SetCheckedImage(DependencyObject obj, BitmapImage value)
        {
            obj.SetValue(CheckedImageProperty, value);
        }


        public static readonly DependencyProperty UncheckedImageProperty = DependencyProperty.RegisterAttached("UncheckedImage", typeof(BitmapImage), typeof(CheckBoxPropertyRegister), new FrameworkPropertyMetadata(new BitmapImage(), FrameworkPropertyMetadataOptions.None));
        public static BitmapImage GetUncheckedImage(DependencyObject obj)
        {
            return obj.GetValue(UncheckedImageProperty) as BitmapImage;
        }

        public static void SetUncheckedImage(DependencyObject obj, BitmapImage value)
        {
            obj.SetValue(UncheckedImageProperty, value);
        }
    }
}
