/*
 * Shared helpers: a grouping letter for a name, a check for whether a chat needs a new time line,
 * data directories that are created when read, and static flags and positions used across windows.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace HomeWorking.Universals
{
    public static class Utility
    {
        /// <summary>
        /// Where a GB2312 code of the first-level Chinese characters, which are ordered by pinyin,
        /// starts each initial.
        /// </summary>
        private static readonly int[] PinyinCodes = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };

        private const string PinyinInitials = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>
        /// 获取名称分组字母：拉丁字母取大写，汉字取拼音首字母，其余为 #
        /// </summary>
        public static string GetFirstLetter(string name)
        {
            // A null or empty name goes to the # group.
            if (string.IsNullOrEmpty(name))
            {
                return "#";
            }
            char first = name[0];
            if ((first >= 'a' && first <= 'z') || (first >= 'A' && first <= 'Z'))
            {
                return char.ToUpperInvariant(first).ToString();
            }
            // A character outside GB2312 encodes as a single replacement byte, so it skips the
            // lookup and ends in #.
            byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(first.ToString());
            if (bytes.Length == 2)
            {
                // Reads the two bytes as one big-endian number. For bytes 0xB0 0xA1 that is 176 *
                // 256 + 161 = 45217, the first entry of PinyinCodes.
                int code = bytes[0] * 256 + bytes[1];
                // Index i covers PinyinCodes[i] up to, but not including, PinyinCodes[i + 1]. For
                // example, 45300 lies between 45253 and 45761, so i is 1 and the letter is B.
                // PinyinInitials has 23 letters and the table 24 bounds, so i + 1 stays in range.
                // Codes below 45217, or from 55290 up, match no range and give #.
                for (int i = 0; i < PinyinInitials.Length; i++)
                {
                    if (code >= PinyinCodes[i] && code < PinyinCodes[i + 1])
                    {
                        return PinyinInitials[i].ToString();
                    }
                }
            }
            return "#";
        }

        /// <summary>
        /// 距上一条消息超过5分钟则需要显示时间
        /// </summary>
        public static bool NeedPrintDataTime(string lastSendTime)
        {
            DateTime last;
            // The text must match this exact format, the one StoreLine writes. A null or
            // unparsable time returns false, so no time line is added.
            if (!DateTime.TryParseExact(lastSendTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out last))
            {
                return false;
            }
            // The gap must be more than five minutes: a line sent exactly 5:00 ago gives false,
            // and one sent 5:01 ago gives true.
            return DateTime.Now - last > TimeSpan.FromMinutes(5);
        }

        public static void RemoveElement(FrameworkElement element)
        {
            (element.Parent as Panel)?.Children.Remove(element);
        }

        /// <summary>
        /// 程序目录
        /// </summary>
        public static string BaseDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// 用户数据目录；环境变量 HOMEWORKING_DATA 可另指目录
        /// </summary>
        public static string AppDataBaseDir
        {
            get
            {
                // Each read creates the directory if it is missing. When HOMEWORKING_DATA is set,
                // its value replaces the folder under local application data.
                return CreateDir(Environment.GetEnvironmentVariable("HOMEWORKING_DATA")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HomeWorking"));
            }
        }

        public static string RoamingDataDir
        {
            get { return CreateDir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HomeWorking")); }
        }

        public static string RoamingMediaDir
        {
            // Reading this also creates RoamingDataDir, since that property is read first.
            get { return CreateDir(Path.Combine(RoamingDataDir, "Media")); }
        }

        /// <summary>
        /// 更新程序
        /// </summary>
        public static string UpdateApp
        {
            get { return Path.Combine(BaseDir, "Update.exe"); }
        }

        public static bool isLogout;

        /// <summary>
        /// 是否有通话窗口
        /// </summary>
        public static bool IsSpeaking;

        public static double VoiceBoxTop = -1;

        public static double ContainerTop = -1;

        private static string CreateDir(string dir)
        {
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
