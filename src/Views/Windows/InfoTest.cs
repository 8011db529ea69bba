/*
 * Tests the info popups: each add click puts a new AccessOfficeBox into one shared InfoContainer,
 * creating and showing the container first if none is open. Closing a box lets the container
 * decide, through CheckClose, whether to run a callback that clears the field. A later click after
 * that builds a fresh container.
 */
using System.Windows;
using HomeWorking.ViewModels;
using HomeWorking.Views.CustomControls;

namespace HomeWorking.Views.Windows
{
    /// <summary>
    /// InfoTest.xaml 的交互逻辑
    /// </summary>
    public partial class InfoTest : Window
    {
        /// <summary>
        /// Single shared container; null means none is open, and the close callback resets it to
        /// null.
        /// </summary>
        InfoContainer ic;
        public InfoTest()
        {
            InitializeComponent();
        }

        private void BtnShowVoiceBox_Click(object sender, RoutedEventArgs e)
        {
            
        }
        private void BtnAddInfo_Click(object sender, RoutedEventArgs e)
        {
            if (ic==null)
            {
                ic = new InfoContainer();
                ic.Show();
            }
            AccessOfficeBox aob = new AccessOfficeBox();
            // The handler reads the field ic when the box closes, not when it is added; the
            // callback lets CheckClose decide when the field is cleared.
            aob.InfoClose += delegate (object ss,System.EventArgs e0) {
                ic.CheckClose(delegate{
                    ic = null;
                });
            };
            ic?.AddInfoBox(aob);
        }

        private void BtnCreateContacts_Click(object sender, RoutedEventArgs e)
        {
            // Loads contacts first, then department infos, through the shared view-model instance.
            ContactInfoViewModel.Instance.GetContacts();
            ContactInfoViewModel.Instance.GetDepartmentInfos();
        }
    }
}
