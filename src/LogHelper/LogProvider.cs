/*
 * Appends timestamped, tab-separated log lines to one file per day in a Logs folder under the
 * application base directory. Each public Log method is marked Synchronized, which locks on the
 * LogProvider type, so at most one of them writes at a time within the process. Each call resolves
 * the path, opens an appending writer, formats the line with GetMessage, writes, flushes and
 * closes. Because the file is reopened on every call, a new day or a changed Global.Id takes
 * effect on the next write.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace LanraBex.GG.PlayerControl
{
    // 日志处理工具类
    // 20181025
    public class LogProvider
    {

        /// <summary>
        /// A private constructor leaves the static methods as the only way to use the class.
        /// </summary>
        LogProvider()
        {
        }

        /// <summary>
        /// 返回一个写日志的StreamWriter对象，内部最好是线程安全的
        /// </summary>
        /// <returns>返回一个写日志的StreamWriter对象，内部最好是线程安全的</returns>
        private static StreamWriter GetLogWriter()
        {
            string logPath = GetLogPath();
            // Append mode adds to an existing file instead of overwriting it; the caller owns the
            // writer and disposes it.
            return new StreamWriter(logPath, true);
        }

        /// <summary>
        /// 得到日志文件路径
        /// </summary>
        /// <returns>得到日志文件路径</returns>
        private static string GetLogPath()
        {
            string logFolder = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Logs");
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }

            // The three-y year format still prints a four-digit year in full, so for Global.Id
            // "A1" the name is the eight date digits followed by A1.log.
            string logPath = Path.Combine(logFolder, string.Format("{0:yyyMMdd}{1}.log", DateTime.Now, Global.Id));
            if (!File.Exists(logPath))
            {
                var fileStream = File.Create(logPath);

                // The new stream is closed at once so the file is not held open when the writer
                // opens it.
                fileStream.Close();
                fileStream.Dispose();
            }

            return logPath;
        }

        /// <summary>
        /// 获取日志内容
        /// </summary>
        /// <param name="message">日志内容</param>
        /// <param name="errorLevel">日志等级</param>
        /// <param name="exception">异常消息对象</param>
        /// <returns>返回组装后的日志内容</returns>
        private static string GetMessage(string message, string errorLevel = "Info", Exception exception = null)
        {
            StringBuilder strBuilder = new StringBuilder();

            // Resulting layout is [yyyy-MM-dd HH:mm:ss], TAB, upper-cased level, TAB, message,
            // TAB; for example LogError("x") gives the timestamp, then ERROR, then x, each
            // followed by a tab.
            strBuilder.AppendFormat("[{0:yyyy-MM-dd HH:mm:ss}]\t", DateTime.Now);

            strBuilder.AppendFormat("{0}\t", errorLevel.ToUpper());

            strBuilder.AppendFormat("{0}\t", message);

            if (exception != null)
            {
                // Exception.ToString includes type, message, stack trace and inner exceptions, so
                // one entry can span several physical lines.
                strBuilder.AppendFormat("{0}\t", exception.ToString());
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// 写Info级别的日志
        /// </summary>
        /// <param name="message">日志内容</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void LogInfo(string message)
        {
            // The using block disposes the writer even when WriteLine throws, releasing the file
            // before the method returns and its lock is released.
            using (StreamWriter streamWrite = GetLogWriter())
            {

                string content = GetMessage(message, "Info");

                streamWrite.WriteLine(content);
                streamWrite.Flush();

            }
        }

        /// <summary>
        /// 写Debug级别的日志
        /// </summary>
        /// <param name="message">日志内容</param>
        /// <param name="exception">异常消息对象</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void LogDebug(string message, Exception exception = null)
        {
            // Same sequence as LogInfo, with the optional exception appended to the line when it
            // is given.
            using (StreamWriter streamWrite = GetLogWriter())
            {
                string content = GetMessage(message, "Debug", exception);

                streamWrite.WriteLine(content);
                streamWrite.Flush();

            }
        }

        /// <summary>
        /// 写Warn级别的日志
        /// </summary>
        /// <param name="message">日志内容</param>
        /// <param name="exception">异常消息对象</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void LogWarn(string message, Exception exception = null)
        {
            using (StreamWriter streamWrite = GetLogWriter())
            {
                string content = GetMessage(message, "Warn", exception);
                streamWrite.WriteLine(content);
                streamWrite.Flush();


            }
        }

        /// <summary>
        /// 写Fatal级别的日志
        /// </summary>
        /// <param name="message">日志内容</param>
        /// <param name="exception">异常消息对象</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void LogFatal(string message, Exception exception = null)
        {
            using (StreamWriter streamWrite = GetLogWriter())
            {
                string content = GetMessage(message, "Fatal", exception);
                streamWrite.WriteLine(content);
                streamWrite.Flush();

            }
        }

        /// <summary>
        /// 写Error级别的日志
        /// </summary>
        /// <param name="message">日志内容</param>
        /// <param name="exception">异常消息对象</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void LogError(string message, Exception exception = null)
        {
            using (StreamWriter streamWrite = GetLogWriter())
            {
                string content = GetMessage(message, "Error", exception);

                streamWrite.WriteLine(content);
                streamWrite.Flush();

            }
        }
    }
}
