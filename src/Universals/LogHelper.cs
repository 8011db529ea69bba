/*
 * Writes errors with their exceptions through log4net to error.log in the Logs folder of the user
 * data directory. The logger is configured once, when the class is first used. MinimalLock opens
 * the file only for each write, so other processes can open it between writes.
 */
using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace HomeWorking.Universals
{
    /// <summary>
    /// 错误日志，写入用户数据目录下的 Logs\error.log
    /// </summary>
    public static class LogHelper
    {
        private static readonly ILog log = CreateLog();

        private static string LogFile
        {
            get { return Path.Combine(Utility.AppDataBaseDir, "Logs", "error.log"); }
        }

        private static ILog CreateLog()
        {
            PatternLayout layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
            FileAppender appender = new FileAppender
            {
                File = LogFile,
                AppendToFile = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout
            };
            // ActivateOptions must run after the properties are set, because it applies them,
            // including the file path.
            appender.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LogHelper).Assembly), appender);
            return LogManager.GetLogger(typeof(LogHelper));
        }

        public static void WriteErrorLog(string where, Exception ex)
        {
            log.Error(where, ex);
        }
    }
}
