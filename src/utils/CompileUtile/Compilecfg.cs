/*
 * Holds one compile setup as string properties. Each property just reads or writes its private
 * backing field with no checks, so null, empty or unusual values pass through unchanged and any
 * validation is left to the caller.
 */
using ObjServer.code.utils;
using System;

namespace ObjServer.code.utils.CompileUtile
{
    public class Compilecfg
    {
        private String compileCMDPath;
        public string CompileCMDPath
        {
            get { return compileCMDPath; }
            set { compileCMDPath = value; }
        }
        /// <summary>
        /// None of these fields is initialized, so a new instance returns null from every property
        /// until it is set.
        /// </summary>
        private String toolSet;
        private String mCUName;
        private String compileMode;
        private String interruptVector;
        private String meMoryModel;
        private String segments;
        private String memoryLayout;
        private String startupFile;
        /// <summary>
        /// Setting a property replaces the stored value outright; nothing else is derived from it
        /// or notified.
        /// </summary>
        public String ToolSet
        {
            get { return toolSet; }
            set { toolSet = value; }
        }
        public String MCUName
        {
            get { return mCUName; }
            set { mCUName = value; }
        }
        public String CompileMode
        {
            get { return compileMode; }
            set { compileMode = value; }
        }
        public String InterruptVector
        {
            get { return interruptVector; }
            set { interruptVector = value; }
        }
        public String MeMoryModel
        {
            get { return meMoryModel; }
            set { meMoryModel = value; }
        }
        public String Segments
        {
            get { return segments; }
            set { segments = value; }
        }
        public String MemoryLayout
        {
            get { return memoryLayout; }
            set { memoryLayout = value; }
        }
        public String StartupFile
        {
            get { return startupFile; }
            set { startupFile = value; }
        }
    }
}
