using System.Windows;
using HomeWorking.Views;

namespace HomeWorking.Universals
{
    public static class InfoBox
    {
        /// <summary>
        /// Shows MsgBox as a dialog: OK for an OK box; Yes or No as clicked for a YesNo box, None
        /// when it is closed otherwise.
        /// </summary>
        public static MessageBoxResult Show(string msg, string caption = "", MessageBoxButton button = MessageBoxButton.OK)
        {
            MsgBox box = new MsgBox(msg, caption, button);
            MessageBoxResult result = button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.None;
            box.ResultYes += (s, r) => result = r;
            box.ResultNo += (s, r) => result = r;
            box.ShowDialog();
            return result;
        }
    }
}
