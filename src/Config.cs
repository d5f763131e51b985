/*
 * Holds the server's settings as static fields shared by the whole process, with a text form for
 * saving and loading them. attributeToString writes each field as a Key=Value line joined by \r\n,
 * and stringToAttribute reads that same form back into the fields, so the key names in both must
 * be spelled the same way, including LogFilePaht. checkConfig then decides whether the loaded
 * values can be used; it checks only presence and numeric ranges, not whether the paths exist.
 */
using System;

namespace ObjServer.code
{
    public class Config
    {
        /*客户端对象在客户端上存在的时间 默认五分钟*/
        public static int ClientObjSurviveTime = 300;
        /*核心线程数 默认八个核心*/
        public static int CoreThreadCount = 8;
        /*最大线程数*/
        public static int MaxThreadCount = 16;
        /*服务器和客户端交换文件存放文件夹的地址*/
        public static string FileDepositPath = "";
        /*C51MCU编译CMD命令的注册表地址*/
        public static string C51CompileCMDPath = "";
        /*ARMMCU编译CMD命令的注册表地址*/
        public static string ArmCompileCMDPath = "";
        public static string Ip = "";
        public static string Port = "";
        /*日志存放路径 Log.txt*/
        public static string LogFilePaht = "";

        /*检查当前的配置文件保存的配置是否成功 */

        public static Boolean checkConfig()
        {
            /*说明没有数据  配置文件错误*/
            if (string.IsNullOrEmpty(FileDepositPath)
                || string.IsNullOrEmpty(C51CompileCMDPath)
                || string.IsNullOrEmpty(ArmCompileCMDPath)
                || string.IsNullOrEmpty(LogFilePaht))/*数据没有配置好*/
                return false;
            else if (ClientObjSurviveTime <= 0 || ClientObjSurviveTime > 1800)/*客户端保存时间的范围 0秒到半个小时*/
                return false;
            else if (MaxThreadCount <= 0 || MaxThreadCount > 150)/*线程池线程的范围 1 - 150  没有定到300线程池，方便对服务器线程池进行管理*/
                return false;
            else if (CoreThreadCount <= 0 || CoreThreadCount > MaxThreadCount)/*核心线程也应该有一定的范围  不小于 1 且 不大于最大线程*/
                return false;
            else if (string.IsNullOrEmpty(Ip) || string.IsNullOrEmpty(Port))
                return false;

            return true;
        }
        public static string attributeToString()
        {
            // Key names here must match the case labels in stringToAttribute exactly, or a saved
            // value is silently dropped on reload.
            string str = "ClientObjSurviveTime="+ClientObjSurviveTime
                +"\r\nCoreThreadCount="+CoreThreadCount
                +"\r\nMaxThreadCount="+MaxThreadCount
                +"\r\nFileDepositPath="+FileDepositPath
                +"\r\nC51CompileCMDPath="+C51CompileCMDPath
                +"\r\nArmCompileCMDPath="+ArmCompileCMDPath
                + "\r\nIp="+Ip
                 + "\r\nPort="+Port
                +"\r\nLogFilePaht="+LogFilePaht;
            return str;
        }
        public static void stringToAttribute(string str)
        {
            try
            {
                // Each \r\n pair is mapped to a single '@', so a one-character Split gives one
                // entry per Key=Value line.
                string tarstr = str.Replace("\r\n", "@");/*切割句子*/
                String[] tempstr = tarstr.Split('@');
                foreach (var item in tempstr)
                {
                    // A key that is not in the switch, such as an empty trailing line, falls to
                    // default and is ignored. For example, "Port=8080" sets Port to the string
                    // "8080".
                    string[] kv = item.Split('=');/*再次值切割 分为键值对*/
                    switch (kv[0])/*根据键 决定赋值 配置页面所需要的参数*/
                    {
                        case "ClientObjSurviveTime":
                            // A non-numeric value makes Convert.ToInt32 throw. The catch below
                            // logs it and parsing stops there, so earlier keys are already applied
                            // while later keys keep their old values.
                            ClientObjSurviveTime = Convert.ToInt32(kv[1]);
                            break;
                        case "CoreThreadCount":
                            CoreThreadCount = Convert.ToInt32(kv[1]);
                            break;
                        case "MaxThreadCount":
                            MaxThreadCount = Convert.ToInt32(kv[1]);
                            break;
                        case "FileDepositPath":
                            FileDepositPath = kv[1];
                            break;
                        case "C51CompileCMDPath":
                            C51CompileCMDPath = kv[1];
                            break;
                        case "ArmCompileCMDPath":
                            ArmCompileCMDPath = kv[1];
                            break;
                        case "Ip":
                            Ip = kv[1];
                            break;
                        case "Port":
                            Port = kv[1];
                            break;
                        case "LogFilePaht":
                            LogFilePaht = kv[1];
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Device_Resources.Log.LogUtile.LOGE(Device_Resources.Log.LogType.ERROR, "[stringToAttribute]");
                Device_Resources.Log.LogUtile.LOGE(ex);
            }
        }
    }
}
