/*
 * Downloads a small text configuration file from a fixed FTP location and returns its whole
 * content as a string, or null on any failure. Each call makes one request in active mode, with
 * binary transfer, no keep-alive and a ten-second timeout.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace ObjServer.code.utils
{
    public class FtpUtile
    {
        /// <summary>
        /// These are the location and login that GetFileStr uses; they are fixed at compile time.
        /// </summary>
        private static string ftpAddress = "ftp://files.example//Resources/ScAdr.cfg";
        private static int timeOut = 10000;//单位，毫秒
        private static string userName = "UserData";
        private static string passWord = "passwordData";

        /// <summary>
        /// 读取文件内容
        /// </summary>
        public static string GetFileStr()
        {
            string result = "";
            FtpWebRequest ftpWebRequest = null;
            FtpWebResponse ftpWebResponse = null;
            Stream ftpResponseStream = null;
            StreamReader streamReader = null;
            try
            {
                ftpWebRequest = (FtpWebRequest)WebRequest.Create(new Uri(ftpAddress));
                ftpWebRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                ftpWebRequest.UseBinary = true;
                ftpWebRequest.Credentials = new NetworkCredential(userName, passWord);
                // In active mode the server opens the data connection back to this machine, which
                // a local firewall can block.
                ftpWebRequest.UsePassive = false;
                ftpWebRequest.KeepAlive = false;
                ftpWebRequest.Timeout = timeOut;
                ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
                ftpResponseStream = ftpWebResponse.GetResponseStream();
                streamReader = new StreamReader(ftpResponseStream);
                result = streamReader.ReadToEnd();
            }
            catch (WebException)
            {
                // A WebException, which covers timeouts and refused connections, also pops up a
                // message box asking for the tool to be added to the firewall policy. This method
                // must therefore run where a UI message box is acceptable.
                MessageBox.Show("网络连接超时，请确认工具是否加入到防火墙的管理策略");
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The reader, stream and response are closed in reverse order of opening, even
                // when reading throws.
                if (null != streamReader) streamReader.Close();
                if (null != ftpResponseStream) ftpResponseStream.Close();
                if (null != ftpWebResponse) ftpWebResponse.Close();
            }
            return result;
        }
    }
}
