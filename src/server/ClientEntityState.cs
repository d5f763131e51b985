/*
 * Tells whether a client's compile task still waits in the task queue.
 */
namespace ObjServer.server
{
    /*客户端在任务队列中的状态*/
    public enum ClientEntityState
    {
        Queued,         //服务器接入客户端时设置
        NotQueued       //任务开始执行时设置
    }
}
