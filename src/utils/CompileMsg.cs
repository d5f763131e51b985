/*
 * A plain pair of a numeric id and a message text; the empty constructor leaves msg null.
 */
using System;

namespace ObjServer.code.utils
{
    public class CompileMsg
    {
        public int id;
        public String msg;
        public CompileMsg() { }
        public CompileMsg(int id,String msg)
        {
            this.id = id;
            this.msg = msg;
        }
    }
}
