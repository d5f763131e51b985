/*
 * Opens the help PDF from the Help folder next to the executable with the shell's default viewer.
 * At most one viewer process started by this class is kept alive.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ObjServer.code.utils
{
    public class HelpDocument
    {
        private static Process OpenSaveFileProc;
        /// <summary>   
        /// 打开 云编译说明文档
        /// </summary>   
        public static bool openCloudCompilationHelpDocument()
        {
            string path = Application.StartupPath + "\\Help\\" + "云编译说明文档" + ".pdf";
            if (!File.Exists(path))
            {
                // When the file is absent, returns false without touching the earlier viewer.
                return false;
            }
            else
            {
                
                //如果上一次打开的说明文档没有关闭，则把它关闭，然后打开这个，只允许打开一个说明文档窗口
                if (OpenSaveFileProc != null && !OpenSaveFileProc.HasExited)
                    OpenSaveFileProc.Kill();
                // Process.Start can return null when the file is handed to a program that is
                // already running. In that case no process is tracked for the next call.
                OpenSaveFileProc = Process.Start(path);
                return true;
            }
        }
    }
}
