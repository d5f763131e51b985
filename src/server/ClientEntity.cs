using System.Net;
using System.Net.Sockets;

namespace ObjServer.server
{
    /*一个客户端的会话信息*/
    public class ClientEntity
    {
        /*客户端 TCP 端点 "ip:port"*/
        public string Name;
        /*上传的工程名称*/
        public string FileName;
        public ClientEntityState State;
        /*收到 UpFile 信令*/
        public volatile bool UpFile;
        /*收到 DownFile 信令*/
        public volatile bool DownFile;
        /*编译结果*/
        public bool CompileState;
        /*hex 文件名称（不带扩展名）*/
        public string HexName;
        public TcpClient TcpClient;
        public HttpListener HttpListener;
    }
}
