/*
 * Starts the compile server. It loads the server config, first writing one with the defaults if
 * none exists, and exits with code 1 when the config is incomplete. It then wires console logging,
 * sets the thread-pool limits and the firewall, picks the UDP and HTTP ports, and starts a timer
 * that ages out client files. Finally it hands control to OperateServer.start.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Device_Resources.Log;
using ObjServer.code;
using ObjServer.code.utils;
using ObjServer.code.utils.TaskPool;
using ObjServer.server;

namespace ObjServer
{
    public class Program
    {
        /*定时清理客户端文件*/
        private static System.Threading.Timer agingTimer;

        public static int Main(string[] args)
        {
            //读取配置文件，没有则写入默认配置
            PathTemplate.cfgFolderPath = Application.StartupPath;
            if (!File.Exists(PathTemplate.ServerConfig))
            {
                Directory.CreateDirectory(PathTemplate.ConfigPath);
                Serialization.writeFile(PathTemplate.ServerConfig, Config.attributeToString());
            }
            // The config is read back from the file even right after the defaults were written, so
            // checkConfig judges those defaults too.
            Config.stringToAttribute(Serialization.readFile(PathTemplate.ServerConfig));
            if (!Config.checkConfig())
            {
                Console.WriteLine(PathTemplate.ServerConfig + " 配置错误，请填写完整后再启动");
                return 1;
            }

            OutPutLog.addMsg = Console.WriteLine;
            ThreadPool.SetMaxThreads(Config.MaxThreadCount, Config.MaxThreadCount);
            ThreadPool.SetMinThreads(Config.CoreThreadCount, Config.CoreThreadCount);
            OperateFirewall.addAppInFirewallWhitelist(null);

            Constant.UdpPort = FindAvailablePort.FindNextAvailablePort(Convert.ToInt32(Config.Port));
            Constant.HttpPort = Convert.ToInt32(Config.Port) + 1;
            // ClientObjSurviveTime is in seconds here. For example, 600 gives a first run after
            // 600000 ms and a repeat every 600000 ms, and the same number goes to
            // FileAging.FileDelect.
            int period = Config.ClientObjSurviveTime * 1000;
            // The timer is kept in a static field because an unreferenced System.Threading.Timer
            // can be collected and stop firing.
            agingTimer = new System.Threading.Timer(state => TaskScheduler.Default.Run(() =>
            {
                if (Directory.Exists(Config.FileDepositPath))
                    FileAging.FileDelect(Config.FileDepositPath, Config.ClientObjSurviveTime);
            }), null, period, period);

            // start loops accepting clients and does not return normally.
            OperateServer.start();
            return 0;
        }
    }
}
