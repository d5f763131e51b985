/*
 * Moves project files between the server and one client over HTTP. startListener gives each client
 * its own HttpListener prefix built from its endpoint. receiveFile saves and unpacks the uploaded
 * project zip, and SendFile zips log.txt and the hex file back. Both transfer methods block in
 * GetContext and take whatever request comes next under that prefix, checking neither method nor
 * path. So they must run after startListener, and only when the client is about to upload or
 * download.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using ObjServer.code;

namespace ObjServer.server
{
    /*每个客户端一个 HttpListener：上传工程压缩包，下载编译结果压缩包*/
    public class OperateHttp
    {
        /// <summary>
        /// 接入客户端时开启监听 http://Ip:HttpPort/ip/port/
        /// </summary>
        public static void startListener(ClientEntity TCE)
        {
            HttpListener listener = new HttpListener();
            // The ':' in Name becomes a path separator, so a client ip:port is served under
            // /ip/port/. HttpListener requires the trailing slash on a prefix.
            listener.Prefixes.Add("http://" + Config.Ip + ":" + Constant.HttpPort + "/" + TCE.Name.Replace(':', '/') + "/");
            listener.Start();
            TCE.HttpListener = listener;
        }

        /// <summary>
        /// 客户端文件存放目录 FileDepositPath\ip\port
        /// </summary>
        private static string clientFolder(ClientEntity TCE)
        {
            // Splits Name at ':' into an ip folder and a port folder below FileDepositPath.
            return Config.FileDepositPath + "\\" + TCE.Name.Split(':')[0] + "\\" + TCE.Name.Split(':')[1];
        }

        /// <summary>
        /// 接收客户端上传的工程压缩包（PUT .../PleaUp）并解压到 FileDepositPath\ip\port\FileName
        /// </summary>
        public static void receiveFile(ClientEntity TCE)
        {
            HttpListenerContext context = TCE.HttpListener.GetContext();
            string folder = clientFolder(TCE);
            string zipPath = folder + "\\" + TCE.FileName + ".zip";
            string projPath = folder + "\\" + TCE.FileName;
            Directory.CreateDirectory(folder);
            using (FileStream fs = File.Create(zipPath))
            {
                context.Request.InputStream.CopyTo(fs);
            }
            // ExtractToDirectory throws on files that already exist, so an earlier project with
            // the same FileName is deleted first. The zip itself is simply overwritten by
            // File.Create.
            if (Directory.Exists(projPath)) Directory.Delete(projPath, true);
            ZipFile.ExtractToDirectory(zipPath, projPath);
            context.Response.StatusCode = 200;
            context.Response.Close();
        }

        /// <summary>
        /// 回应客户端的下载请求（GET .../PleaDown）：log.txt 和编译成功时的 hex 文件打成压缩包
        /// </summary>
        public static void SendFile(ClientEntity TCE)
        {
            HttpListenerContext context = TCE.HttpListener.GetContext();
            string projPath = clientFolder(TCE) + "\\" + TCE.FileName;
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so ms outlives the archive. The archive must be disposed before
            // ms.Length is read, because its central directory is written on dispose.
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                if (File.Exists(projPath + "\\log.txt"))
                    zip.CreateEntryFromFile(projPath + "\\log.txt", "log.txt");
                if (TCE.CompileState)
                {
                    // The hex file may lie in any subfolder. Only the first match is sent, stored
                    // as HexName.hex at the zip root.
                    string[] hexFiles = Directory.GetFiles(projPath, TCE.HexName + ".hex", SearchOption.AllDirectories);
                    if (hexFiles.Length > 0)
                        zip.CreateEntryFromFile(hexFiles[0], TCE.HexName + ".hex");
                }
            }
            context.Response.ContentType = "application/zip";
            context.Response.ContentLength64 = ms.Length;
            ms.WriteTo(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
