/*
 * Data shapes for a remote compile of a Keil project: a settings record that carries source files
 * and file groups, plus file-name constants and a smaller settings class. The three classes marked
 * Serializable can pass through .NET runtime serialization; RemoteCompileConst and Keil are not
 * marked.
 */
using System;
using System.Collections.Generic;

namespace ObjServer.code.utils.CompileUtile
{
    [Serializable]
    public class RemoteCompileCoufig
    {
        public String toolset = "";
        public COMPILETYPE isARMProject;
        public String ccmAcro;
        public String acmAcro;
        /*切换矢量表*/
        public String interruptvector;
        public String m_incluPath;/*头文件路径*/
        public String m_externalLib = "";
        public Boolean bNoinit;/*不清空ram*/
        public String memorymodel;/*内存模式*/
        public String bankStartAddr = "";/*起始地址范围*/
        public String bankEndAddr = "";/*结束地址*/
        public String useCB = "";/*独立代码块*/
        public String memorylayout = "";/*内存布局*/
        public String segments = "";/*分段*/
        public String romStartAddr = "";/*rom起始地址*/
        public String ramStartAddr = "";/*ram起始地址*/
        public String romSize = "";/*rom大小*/
        public Boolean sctfilebChecked;/*使用自定义sct文件*/
        public String sctfile = "";/*sct文件名称*/
        public String optimizationLevel = "";/*优化等级*/

        /// <summary>
        /// Both lists start null, so code must create them before adding and must check for null
        /// when reading.
        /// </summary>
        public List<KeilFileMsg> sourceFileMsg = null;
        public List<KeilMsg> keilMsglist = null;
    }

    [Serializable]
    public class KeilFileMsg
    {
        public String FileName;/*文件名*/
        public String FileType;/*文件类型*/
        public String FilePath;/*文件路径*/
        public Boolean bIsAdded;/*文件是否被添加到工程中*/
        public Boolean bHybridCompilation; /*文件是否需要混合编译*/
        public String bank;
    }

    [Serializable]
    public class KeilMsg
    {
        public String GroupName;/*组名*/

        /// <summary>
        /// Unlike the lists above, each group starts with an empty file list, so adding to it needs
        /// no null check.
        /// </summary>
        public List<KeilFileMsg> sourcefilelist = new List<KeilFileMsg>();/*组数据*/
        public KeilFileMsg pFilemsg = null;

        public Boolean bIsAdded;/*当前组是否被添加*/
        public String bank;/*组*/
        public Object pNext = null;
    }
    public class RemoteCompileConst
    {
        /// <summary>
        /// uvproj is a prefix of uvprojx, so a Contains or StartsWith test on the C51 suffix also
        /// matches ARM project names; compare the whole extension to tell them apart.
        /// </summary>
        public const String KeilARMSuffix = "uvprojx";
        public const String KeilC51Suffix = "uvproj";
        /*固定文件名称*/
        public const string SCTFILE = "Scatter.sct";/*sct文件名称*/
    }
    public class Keil
    {
        public String memorymodel;
        //how to use code banking 使用内存 由外部进行控制 因为外部进行选择
        public String useCB;
        //address range
        public String BankStartAddr;
        public String BankEndAddr;

        public String incluPath;
        public String IsUseInteruptvector;
        public String interruptvector;
        public String memorylayout;
        public String segments;
    }
}
