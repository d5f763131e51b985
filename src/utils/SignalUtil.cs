/*
 * Lists the signals for the TCP and HTTP exchanges. Enum members take values from 0 in declaration
 * order, so inserting one in the middle shifts every later value.
 */
namespace ObjServer.code.utils
{
    public class SignalUtil
    {
        public enum TcpSignal
        {
            UpFile,             //上传工程
            WaitUpFile,         //服务器发送 等待上传工程信令
            UpOk,               //接收成功
            DownFile,           //下载文件
            DownOk,             //下载完成
            CompileOk,          //编译成功
            Close,              //客户端 关闭使用
            Online,              //客户端是否存在
            Port,               //进度端口 
            UdpPort,
            HeartBeat
        }

        public enum HttpSignal
        {
            PleaUp,
            PleaDown
        }
    }
}
