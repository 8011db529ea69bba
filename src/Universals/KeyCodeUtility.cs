using System.Windows.Input;

namespace HomeWorking.Universals
{
    public static class KeyCodeUtility
    {
        /// <summary>
        /// The key code the engine takes: the Win32 virtual-key code, but for a letter the
        /// character typed, upper case when Shift or Caps Lock (not both) is on.
        /// </summary>
        public static int ChangeKeyCode(Key key, ModifierKeys modifiers, bool capsLockOn)
        {
            if (key >= Key.A && key <= Key.Z)
            {
                bool upper = ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) != capsLockOn;
                return (upper ? 'A' : 'a') + (key - Key.A);
            }
            return KeyInterop.VirtualKeyFromKey(key);
        }
    }
}
