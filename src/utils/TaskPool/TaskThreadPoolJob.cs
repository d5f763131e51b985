/*
 * Takes one client through a fixed exchange on the calling thread: it asks for an upload and waits
 * for it, announces and runs the compile, asks for a download request and waits for it, then
 * closes the connection. Both waits check a flag on TCE every 100 ms. The flag must be set by
 * other code. If 10 seconds pass first, a TimeoutException is thrown. The shared
 * CancellationTokenSource is checked between and inside the steps, and a cancelled job returns
 * quietly and leaves the connection open.
 */
using System;
using System.Collections.Generic;
using ObjServer.code.utils.CompileUtile;
using ObjServer.code.utils.TaskPool;
using ObjServer.server;
using static ObjServer.code.utils.SignalUtil;

namespace ObjServer.code.utils.TaskPool
{
    using Device_Resources.Log;
    using System.Threading;

    public class TaskThreadPoolJob
    {
        /// <summary>
        /// 客户端信息
        /// </summary>
        private ClientEntity TCE;
        /// <summary>
        /// 任务取消
        /// </summary>
        private CancellationTokenSource CTS = null;
        /// <summary>
        /// 等待文件上传时间
        /// </summary>
        private double upTime = 10 * 1000;
        /// <summary>
        /// 等待文件下载时间
        /// </summary>
        private double downTime = 10 * 1000;
        /// <summary>
        /// 构造函数初始化消息
        /// </summary>
        public TaskThreadPoolJob(ClientEntity TCE,CancellationTokenSource CTS)
        {
            this.TCE = TCE;
            this.CTS = CTS;
        }

        /// <summary>
        /// 任务线程池逻辑
        /// </summary>
        public void TaskJob()
        {
            //设置客户端队列状态
            TCE.State = ClientEntityState.NotQueued;
            //是否上传文件
            OutPutLog.LOGI(LogType.NONE, "Upfile=============");
            // TaskJob does not catch exceptions from the steps, so they propagate to its caller
            // and the CloseTcpClient call at the end is skipped. A cancel check that returns early
            // also skips every later step and the close.
            if (CTS.IsCancellationRequested) return;
            IsUpfile();
            OutPutLog.LOGI(LogType.NONE, "Upfile-------------");

            //是否编译
            OutPutLog.LOGI(LogType.NONE, "FileCompile==============");
            if (CTS.IsCancellationRequested) return;
            IsFileCompile();
            OutPutLog.LOGI(LogType.NONE, "FileCompile--------------");

            //是否下载文件
            OutPutLog.LOGI(LogType.NONE, "DownFile================");
            if (CTS.IsCancellationRequested) return;
            IsDownFile();
            OutPutLog.LOGI(LogType.NONE, "DownFile----------------");

            //断开客户端
            if (CTS.IsCancellationRequested) return;
            OutPutLog.LOGI(LogType.NONE, "[IsUpfile]：CloseTcpClient");
            OperateServer.CloseTcpClient(TCE);
        }



        /// <summary>
        /// 是否上传文件
        /// </summary>
        private void IsUpfile()
        {
            OutPutLog.LOGI(LogType.NONE, "[IsUpfile]:Insert Into Success");
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add(TcpSignal.UpOk+"", null);
            // The request is a map whose only key is UpOk as text, with a null value, joined by
            // OperateString.splicing. A failed send throws before any waiting starts.
            if (!OperateServer.sendCkientMsg(TCE, OperateString.splicing(map, "", OperateString.MSG)))
            {
                LogUtile.LOGE(LogType.NONE, "[IsUpfile]:Error");
                throw new Exception("Failed to send the upload request");
            }

            DateTime startTime = DateTime.Now;
            OutPutLog.LOGI(LogType.NONE, "[IsUpfile]:Start Time"+startTime.ToString());
            // Example: if TCE.UpFile turns true 3.2 s after startTime, the loop sleeps about 32
            // times for 100 ms each. If the flag is still false once 10,000 ms have passed, the
            // next check throws. The limit is measured with DateTime.Now, so it is wall-clock
            // time.
            while (!TCE.UpFile)
            {
                if (CTS.IsCancellationRequested) return;
                //超时
                if (startTime.AddMilliseconds(upTime) < DateTime.Now)
                {
                    OutPutLog.LOGE(LogType.NONE, "[IsUpfile]:Error");
                    throw new TimeoutException("Timed out waiting for file upload message");
                }
                System.Threading.Thread.Sleep(100);
            }
            OutPutLog.LOGI(LogType.NONE, "[IsUpfile]:" + DateTime.Now.ToString());

            // Returning on cancel here skips receiveFile, and TaskJob's next check then stops the
            // job as well.
            if (CTS.IsCancellationRequested) return;
            OperateHttp.receiveFile(TCE);
        }


        /// <summary>
        /// 文件编译
        /// </summary>
        private void IsFileCompile()
        {
            OutPutLog.LOGI(LogType.NONE, "[IsFileCompile]:Insert Into Success");
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add(TcpSignal.CompileOk+"", "");
            map.Add(TcpSignal.UdpPort+"", Constant.UdpPort+"");
            OutPutLog.LOGI(LogType.NONE, "[IsFileCompile]:port="+Constant.UdpPort);
            // The compile notice carries CompileOk with an empty value and UdpPort with
            // Constant.UdpPort as text.
            if (!OperateServer.sendCkientMsg(TCE, OperateString.splicing(map, "", OperateString.MSG))) throw new Exception("Failed to send compilation request");


            //执行编译 线程
            ProjectMainFrm pm = new ProjectMainFrm();
            // CompileFunc is called directly on this thread with the same TCE and CTS, so the
            // download step starts only after it returns.
            pm.CompileFunc(TCE,CTS);
        }

        /// <summary>
        /// 是否下载文件
        /// </summary>
        private void IsDownFile()
        {
            OutPutLog.LOGI(LogType.NONE, "[IsDownFile]:Insert Into Success");
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add(TcpSignal.DownOk+"", null);
            if (!OperateServer.sendCkientMsg(TCE, OperateString.splicing(map, "", OperateString.MSG)))
            {
                OutPutLog.LOGE(LogType.NONE, "[IsDownFile]:Error");
                throw new Exception("Failed to send the upload request");
            }

            DateTime startTime = DateTime.Now;
            // This uses the same polling as the upload wait, on TCE.DownFile with downTime as its
            // 10,000 ms limit. A cancel returns before SendFile, which runs only once the flag is
            // seen as true.
            while (!TCE.DownFile)
            {
                if (CTS.IsCancellationRequested) return;
                //超时
                if (startTime.AddMilliseconds(downTime) < DateTime.Now)
                {
                    OutPutLog.LOGE(LogType.NONE, "[IsDownFile]:Error");
                    throw new TimeoutException("Timed out waiting for file download message");
                }
                System.Threading.Thread.Sleep(100);
            }

            OperateHttp.SendFile(TCE);
        }
    }
}
