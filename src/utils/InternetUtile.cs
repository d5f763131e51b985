/*
 * Finds local IP addresses in one of two ways. One scans the text output of ipconfig for lines
 * with a given prefix. The other asks the OS which local address a UDP socket would use for an
 * outbound route.
 */
using Device_Resources;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace ObjServer.code.utils
{
    public class InternetUtile
    {
        /// <summary>
        /// 返回本地使用的IP地址
        /// </summary>
        /// <param name="filterStr">过滤字符串 如IPv4地址,IPv6地址等</param>
        public static List<string> getLocalIpAdress(string filterStr)
        {
            List<string> ips = new List<string>();
            Cmd mCmd = new Cmd();
            string[] strRead = mCmd.RunCmd("ipconfig").Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < strRead.Length; i++)
            {
                string ss = strRead[i].Trim();
                // The prefix is matched against the trimmed line, so filterStr must be the label
                // exactly as the localized ipconfig output prints it. The value kept is everything
                // after the first colon, trimmed.
                if (ss.StartsWith(filterStr))
                {
                    ips.Add(ss.Substring(ss.IndexOf(':') + 1).Trim());
                }
            }
            return ips;
        }
        /// <summary>
        /// 获取 Ip
        /// </summary>
        public static string getCanUseIpAdress()
        {
            string ip = string.Empty;
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    // Connecting a UDP socket sends no packet. It only makes the OS pick the
                    // outgoing interface, whose address LocalEndPoint then reports.
                    socket.Connect("8.8.8.8", 65530);
                    IPEndPoint endpoint = socket.LocalEndPoint as IPEndPoint;
                    ip = endpoint.Address.ToString();
                }
            }
            catch (Exception)
            {
            }
            // Returns an empty string when there is no route or a socket call fails.
            return ip;
        }
    }
}
