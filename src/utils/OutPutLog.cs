/*
 * Forwards log messages to LogUtile at debug, info, warning, error and fatal levels. When LogUtile
 * accepts a message whose type is INFILE, it is also passed with a time prefix to the addMsg
 * callback.
 */
using Device_Resources.Log;
using System;

namespace ObjServer.code.utils
{
    public class OutPutLog
    {
        public delegate void AddMsg(string s);
        /// <summary>
        /// This callback must be assigned before any INFILE message is logged. It is called
        /// asynchronously through BeginInvoke on a thread-pool thread, so a handler that touches UI
        /// controls has to marshal to the UI thread.
        /// </summary>
        public static AddMsg addMsg;

        public static void LOGD(LogType logType, string infor)
        {
            // The boolean returned by LogUtile decides whether the message is echoed to addMsg.
            if (LogUtile.LOGD(logType, infor))
                outPutMsg(logType, LogUtile.getCurrentTime() + ":" + infor);
        }

        public static void LOGI(LogType logType, string infor)
        {
            if (LogUtile.LOGI(logType, infor))
                outPutMsg(logType, LogUtile.getCurrentTime() + ":" + infor);
        }

        public static void LOGW(LogType logType, string infor)
        {
            if (LogUtile.LOGW(logType, infor))
                outPutMsg(logType, LogUtile.getCurrentTime() + ":" + infor);
        }

        public static void LOGE(LogType logType, string infor)
        {
            if (LogUtile.LOGE(logType, infor))
                outPutMsg(logType, LogUtile.getCurrentTime() + ":" + infor);
        }

        public static void LOGE(LogType logType, Exception ex)
        {
            if (LogUtile.LOGE(logType, ex.ToString()))
                outPutMsg(logType, LogUtile.getCurrentTime() + ":" + ex.ToString());
        }

        public static void LOGF(LogType logType, string infor)
        {
            if (LogUtile.LOGF(logType, infor))
                outPutMsg(logType, LogUtile.getCurrentTime() + ":" + infor);
        }

        private static void outPutMsg(LogType logType, string str)
        {
            if (logType == LogType.INFILE)
                addMsg.BeginInvoke(str, null, addMsg);
        }
    }
}
