/*
 * Runs the TCP side of the server. For each accepted client, start builds a ClientEntity keyed by
 * its remote endpoint, opens its HTTP listener, and starts a background thread running receiveMsg.
 * It also queues a compile job that shares the same CancellationTokenSource. receiveMsg turns
 * incoming signals into fields on the entity that the job reads. When the client sends Close or
 * the connection ends, receiveMsg cancels the job and closes the client. Both the job's error
 * callback and the receive thread call CloseTcpClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Device_Resources.Log;
using ObjServer.code;
using ObjServer.code.utils;
using ObjServer.code.utils.TaskPool;
using static ObjServer.code.utils.SignalUtil;

namespace ObjServer.server
{
    /*TCP 服务：接入客户端，接收信令，把编译任务交给线程池*/
    public class OperateServer
    {
        /// <summary>
        /// 在 Config.Ip:Config.Port 监听，直到进程结束
        /// </summary>
        public static void start()
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(Config.Ip), Convert.ToInt32(Config.Port));
            listener.Start();
            OutPutLog.LOGI(LogType.INFILE, "[OperateServer]:服务器启动 " + Config.Ip + ":" + Config.Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ClientEntity TCE = new ClientEntity();
                // Name is the remote ip:port, which OperateHttp uses for the listener prefix and
                // the client folder, so each connection gets its own files.
                TCE.Name = client.Client.RemoteEndPoint.ToString();
                TCE.State = ClientEntityState.Queued;
                TCE.TcpClient = client;
                // The listener is started before the receive thread so that it already exists when
                // UpFile or DownFile arrives.
                OperateHttp.startListener(TCE);
                CancellationTokenSource CTS = new CancellationTokenSource();
                OutPutLog.LOGI(LogType.INFILE, "[OperateServer]:客户端接入 " + TCE.Name);

                Thread receiveThread = new Thread(() => receiveMsg(TCE, CTS));
                receiveThread.IsBackground = true;
                receiveThread.Start();
                // If the job fails, the callback closes this client's TCP and HTTP connections.
                // The receive thread's blocked Read then throws and ends in the finally block.
                TaskScheduler.Default.Run(new TaskThreadPoolJob(TCE, CTS).TaskJob, ex => CloseTcpClient(TCE));
            }
        }

        /// <summary>
        /// 接收客户端信令；Close 或连接断开时取消任务并关闭客户端
        /// </summary>
        private static void receiveMsg(ClientEntity TCE, CancellationTokenSource CTS)
        {
            byte[] buffer = new byte[0];
            byte[] readBytes = new byte[1024];
            try
            {
                NetworkStream stream = TCE.TcpClient.GetStream();
                int count;
                // Read returns 0 once the client closes its side, which ends the loop and runs the
                // finally block.
                while ((count = stream.Read(readBytes, 0, readBytes.Length)) > 0)
                {
                    // readBytes is reused by every Read, so only the count bytes just read are
                    // copied out before merging.
                    byte[] received = new byte[count];
                    Array.Copy(readBytes, received, count);
                    buffer = OperateString.mergeArray(buffer, received);
                    byte[] frame;
                    // buffer is passed by ref and findFirstMsg is called until it gives null, so
                    // one read can yield several frames.
                    while ((frame = OperateString.findFirstMsg(ref buffer)) != null)
                    {
                        foreach (byte[] payload in OperateString.partitionMsg(frame))
                        {
                            Dictionary<string, string> heads = OperateString.getHeads(OperateString.getData(payload));
                            if (heads == null) continue;
                            if (heads.ContainsKey(TcpSignal.UpFile + ""))
                            {
                                // FileName is set before the volatile UpFile write, so a thread
                                // that sees UpFile true also sees the name.
                                TCE.FileName = heads[TcpSignal.UpFile + ""];
                                TCE.UpFile = true;
                            }
                            else if (heads.ContainsKey(TcpSignal.DownFile + ""))
                            {
                                TCE.DownFile = true;
                            }
                            else if (heads.ContainsKey(TcpSignal.Close + ""))
                            {
                                // Returning still runs the finally block, so Close ends the
                                // session the same way a dropped connection does.
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //连接已断开
            }
            finally
            {
                // The job is signalled to cancel before the connections are closed.
                CTS.Cancel();
                CloseTcpClient(TCE);
                OutPutLog.LOGI(LogType.INFILE, "[OperateServer]:客户端关闭 " + TCE.Name);
            }
        }

        /// <summary>
        /// 向客户端发送消息，发送失败返回 false
        /// </summary>
        public static bool sendCkientMsg(ClientEntity TCE, byte[] msg)
        {
            try
            {
                TCE.TcpClient.GetStream().Write(msg, 0, msg.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 关闭客户端的 TcpClient 和 HttpListener；任务线程和接收线程都会调用，加锁依次关闭
        /// </summary>
        public static void CloseTcpClient(ClientEntity TCE)
        {
            lock (TCE)
            {
                TCE.TcpClient.Close();
                if (TCE.HttpListener != null) TCE.HttpListener.Close();
            }
        }
    }
}
