namespace ObjServer.server
{
    /*服务器启动时确定的端口*/
    public class Constant
    {
        /*进度端口 由 FindAvailablePort 从 Config.Port 起查找*/
        public static int UdpPort;
        /*文件上传下载的 HTTP 端口 Config.Port + 1*/
        public static int HttpPort;
    }
}
