namespace Device_Resources.Log
{
    /*日志类型 INFILE 的日志同时交给 OutPutLog.addMsg 显示*/
    public enum LogType
    {
        NONE,
        INFILE,
        ERROR,
        TXT_DEBUG_LOG
    }
}
