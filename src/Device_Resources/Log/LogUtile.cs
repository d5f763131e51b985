/*
 * Appends timestamped lines to the file named by Config.LogFilePaht. Each level method only picks
 * a one-letter tag and hands off to writeLine. The path is read again on every call, so changing
 * it at run time redirects later lines. A static lock stops threads of this process from
 * interleaving their appends.
 */
using System;
using System.IO;
using ObjServer.code;

namespace Device_Resources.Log
{
    /*把日志逐行追加到 Config.LogFilePaht，写成功返回 true*/
    public class LogUtile
    {
        private static readonly object fileLock = new object();

        public static bool LOGD(LogType logType, string infor)
        {
            return writeLine("D", logType, infor);
        }

        public static bool LOGI(LogType logType, string infor)
        {
            return writeLine("I", logType, infor);
        }

        public static bool LOGW(LogType logType, string infor)
        {
            return writeLine("W", logType, infor);
        }

        public static bool LOGE(LogType logType, string infor)
        {
            return writeLine("E", logType, infor);
        }

        /// <summary>
        /// ex is dereferenced before writeLine's try block runs, so a null exception throws to the
        /// caller instead of returning false.
        /// </summary>
        public static bool LOGE(Exception ex)
        {
            return writeLine("E", LogType.ERROR, ex.ToString());
        }

        public static bool LOGF(LogType logType, string infor)
        {
            return writeLine("F", logType, infor);
        }

        public static string getCurrentTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        /*一行：时间 级别 类型 内容；没有日志路径或写失败时返回 false*/
        private static bool writeLine(string level, LogType logType, string infor)
        {
            string path = Config.LogFilePaht;
            if (string.IsNullOrEmpty(path)) return false;
            try
            {
                lock (fileLock)
                {
                    // The enum is written by its name, for example "W INFILE text", after the
                    // local time with milliseconds. AppendAllText creates a missing file. A
                    // missing folder or a locked file throws, and the catch turns that into false.
                    File.AppendAllText(path, getCurrentTime() + " " + level + " " + logType + " " + infor + "\r\n");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
