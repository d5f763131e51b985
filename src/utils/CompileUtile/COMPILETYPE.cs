namespace ObjServer.code.utils.CompileUtile
{
    /*工程类型 客户端 compilecfg.ini 的 isARMProject*/
    public enum COMPILETYPE
    {
        C51,
        ARM
    }
}
