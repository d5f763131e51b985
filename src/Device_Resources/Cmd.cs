/*
 * Runs external programs for the server: RunCmd passes one line to a hidden cmd.exe and returns
 * its combined output, while RunProgram starts a program and leaves it running. The static helpers
 * find or start a windowed process by its executable path. RunCmd and RunProgram share the one
 * Process object created in the constructor, so calls on the same instance must not overlap.
 * startProc calls PorcStarted, which calls sendAppInfort, so a program is started only if no
 * process with its name already has a main window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Device_Resources
{
    public class Cmd
    {
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// 根据窗口句柄获取其进程PID
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <param name="ID">进程ID</param>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        /// <summary>
        /// 切换最前端
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="isRestore">是否恢复最小化窗口  
        /// 恢复最小化状态的窗口，一般与FindWindow API一起使用。
        /// 但在Windows Vista中，当尝试切换一个既不是最小化也不是UAC启动的窗体时，
        /// 会发生闪烁，而不是切换到这个窗体。
        /// </param>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool isRestore);
        /// <summary>
        /// 类变量
        /// </summary>
        private Process proc = null;
        public Cmd()
        {
            proc = new Process();
        }
        /// <summary>
        /// 执行cmd命令
        /// </summary>
        /// <param name="cmd">需要执行的cmd语句</param>
        /// <returns>返回执行cmd指令后的信息</returns>
        public String RunCmd(String cmd)
        {
            // Input, output and error are all redirected, which requires UseShellExecute to be
            // false; the console window is hidden.
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.FileName = "cmd.exe";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.Start();
            proc.StandardInput.WriteLine(cmd); /*执行cmd命令*/
            // Sending exit ends the shell after the command runs, so the ReadToEnd calls below can
            // reach end of stream and return.
            proc.StandardInput.WriteLine("exit");
            String error = "";
            Thread readError = new Thread(() => error = proc.StandardError.ReadToEnd());/*错误输出另起线程读，两个管道同时读空，子进程不会写满一个而卡住*/
            readError.Start();
            String output = proc.StandardOutput.ReadToEnd();/*获取执行之后的命令结果*/
            readError.Join();
            output += error;/*命令结果之后是错误信息*/
            // Both streams are already drained at this point, so waiting for exit cannot block on
            // a full pipe.
            proc.WaitForExit();
            proc.Close();
            return output;
        }

        /*
         * 无返回结果执行cmd命令*/
        public void RunProgram(String programName, String cmd)
        {
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.FileName = programName;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.Start();
            if (cmd.Length != 0)
            {
                proc.StandardInput.WriteLine(cmd); /*执行cmd命令*/
            }
            // Close releases this object's handle without waiting; the started program keeps
            // running and its output is never read.
            proc.Close();

        }
        /// <summary>
        /// 根据程序名查找带窗口的进程 如果存在则返回true 不存在返回false
        /// </summary>
        public static Boolean sendAppInfort(String appName)
        {
            bool bRes = false;
            // The name is matched without its folder or .exe, in the form PorcStarted extracts
            // from a path.
            Process[] processName = Process.GetProcessesByName(appName);
            if (processName == null || processName.Length == 0)
                return false;
            for (int i = 0; i < processName.Length; i++)
            {
                // A zero handle means the process has no main window, as with a background
                // instance; only a process with a window counts as found.
                if (processName[i].MainWindowHandle.ToInt32() == 0 )
                    continue;
                bRes = true;
                break;
            }
            foreach (Process p in processName) p.Dispose();
            return bRes;
        }
        /// <summary>
        /// 检查程序是否已经启动
        /// </summary>
        public static Boolean PorcStarted(String path, string arg)
        {
            String name = "";
            if (!File.Exists(path) || !path.Contains(".") || !path.Contains(@"\"))
            {
                return false;
            }

            try
            {
                /*获取程序名*/
                int indexOfLast = path.ToUpper().LastIndexOf(".exe".ToUpper());
                int indexOfStart = path.LastIndexOf("\\");
                // Takes the text between the last backslash and the last .exe, ignoring case:
                // C:\Tools\Uv4.EXE gives Uv4. A path with no .exe gives a negative length, so
                // Substring throws and the method returns false.
                name = path.Substring(indexOfStart + 1, indexOfLast - indexOfStart - 1);
                if (!sendAppInfort(name))
                    return false;
            }
            catch (Exception ex)
            {
                /*异常*/
                return false;
            }
            return true;
        }
        /// <summary>
        /// 开启程序
        /// </summary>
        /// <param name="path">开启得程序路径</param>
        /// <returns>开启是否成功</returns>
        public static Boolean startProc(String path, string arg, ref string res)
        {
            String name = "";
            if (!File.Exists(path) || !path.Contains(".") || !path.Contains(@"\"))
            {
                res = name;
                return false;
            }

            try
            {
                System.Diagnostics.Process process = null;
                // Starts the program only when no windowed process of that name is running; if one
                // is, the method returns true without starting another.
                if (!PorcStarted(path, arg))
                {
                    process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = path;
                    process.StartInfo.Arguments = arg;
                    process.Start();
                    // Dispose frees only this object's handle; the started program is unaffected.
                    process.Dispose();
                }
            }/*程序启动失败*/
            catch (Exception ex)
            {
                /*异常*/
                res = ex.Message;
                return false;
            }
            return true;
        }
    }
}
