/*
 * Registers two attached BitmapImage properties, MouseOverImage and NormalImage, that any
 * DependencyObject can carry, such as a button whose style or template reads them. The static
 * Get/Set pairs are the accessors XAML uses for the ButtonPropertyRegister.MouseOverImage attached
 * syntax.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace HomeWorking.Resources.PropertyRegisters
{
    public class ButtonPropertyRegister : DependencyObject
    {
        /// <summary>
        /// The default is one BitmapImage created at registration, with no source, shared by every
        /// object that never sets the property.
        /// </summary>
        public static readonly DependencyProperty MouseOverImageProperty = DependencyProperty.RegisterAttached("MouseOverImage", typeof(BitmapImage), typeof(ButtonPropertyRegister), new FrameworkPropertyMetadata(new BitmapImage(), FrameworkPropertyMetadataOptions.None)); public static BitmapImage GetMouseOverImage(DependencyObject obj)
        {
            return obj.GetValue(MouseOverImageProperty) as BitmapImage;
        }

        public static void SetMouseOverImage(DependencyObject obj, BitmapImage value)
        {
            obj.SetValue(MouseOverImageProperty, value);
        }


        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.RegisterAttached("NormalImage", typeof(BitmapImage), typeof(ButtonPropertyRegister), new FrameworkPropertyMetadata(new BitmapImage(), FrameworkPropertyMetadataOptions.None));
        public static BitmapImage GetNormalImage(DependencyObject obj)
        {
            return obj.GetValue(NormalImageProperty) as BitmapImage;
        }

        public static void SetNormalImage(DependencyObject obj, BitmapImage value)
        {
            obj.SetValue(NormalImageProperty, value);
        }
    }
}
