/*
 * Builds a client's C51 or ARM project into a hex file on the server by running command-line
 * compilers, linkers and hex converters, and writes a readable build log into the project folder.
 * CompileFunc finds the project folder from the client entity and picks one of two pipelines: a
 * JSON-configured one (CompileFuncNew, then CompileFile, then LinkObjs) and an older one driven by
 * compilecfg.txt and the compile.bat and link.bat scripts (CompileFuncOld). Both read XML-like
 * project files by plain string searching, count errors and warnings from listing files, and
 * report through TCE.CompileState. Per-run paths and counters live in instance fields, so the
 * calls must run in that order on one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using Device_Resources.Log;
using Newtonsoft.Json;
using System.Web;
using System.Text.RegularExpressions;
using Device_Resources;
namespace ObjServer.code.utils.CompileUtile
{
    /// <summary>
    /// Keeps the state of one build in fields (project paths, group list, warning total, client
    /// entity). Each run overwrites them, so one instance should run one build at a time.
    /// </summary>
    public class ProjectMainFrm
    {
        /// <summary>
        /// Root folder of the project being built, set by CompileFunc. The compilecfg files,
        /// log.txt, List, Output and a.txt are all found under it, so it must be set before
        /// CompileFuncNew or CompileFuncOld run. The logPath field below is derived from it by
        /// CompileFuncNew.
        /// </summary>
        private string m_projPath = "";
        private string m_cgenfilePath = "";
        /// <summary>
        /// 代替工程cproject位置
        /// </summary>
        private string Keil_CProjectPath = "";
        /// <summary>
        /// 编译log
        /// </summary>
        private string logPath = "";

        /// <summary>
        /// Client entity of the current build, stored by CompileFunc. The pipelines write HexName
        /// and CompileState onto it, and it is passed along to operateLog.
        /// </summary>
        ObjServer.server.ClientEntity TCE = null;

        /// <summary>
        /// 编译的所有Warnings
        /// </summary>
        private int CountsOfWarning = 0;

        /// <summary>
        /// Project groups with their files and bank settings. CompileFuncNew takes it from the JSON
        /// config, and CompileFuncOld rebuilds it from the project XML. SCGetBankLinkParam reads it
        /// to place each object file in a bank, so it must be filled before any banked link.
        /// </summary>
        private List<KeilMsg> keilMsglist = null;
        /// <summary>
        /// Folder of the compiler executables. CompileFile picks it from Config by project type,
        /// and LinkObjs reuses it, so CompileFile has to run before LinkObjs.
        /// </summary>
        private string compilecmdpath = "";

        /// <summary>
        /// Listing folder, object folder and output name, read from the project file by
        /// GetPathFromKeilFile. They are used relative to Keil_CProjectPath, the working folder of
        /// every tool run. They are joined directly to file names, as in objpathFromKeil + name +
        /// ".SRC", so the two folder values need a trailing backslash to act as folders.
        /// </summary>
        private string listpathFromKeil = "";
        private string objpathFromKeil = "";
        private string hexnameFromKeil = "";
        private string icNameFromKeil = "";

        public void CompileFunc(ObjServer.server.ClientEntity clientEntity,CancellationTokenSource CTS)
        {
            TCE = clientEntity;
            m_projPath = Config.FileDepositPath+"\\"+clientEntity.Name.Split(':')[0]+"\\"+
                clientEntity.Name.Split(':')[1]+"\\"+clientEntity.FileName;

            bool CompileState = false;

            if (File.Exists(m_projPath + "/compilecfg.ini")){
                CompileState = CompileFuncNew(CTS);
                
            }else if (File.Exists(m_projPath + "/compilecfg.txt")){
                CompileState = CompileFuncOld(CTS);
                
            }
            // The pipeline's return value is final here: it overwrites any CompileState the
            // pipeline set on its way.
            TCE.CompileState = CompileState;
        }


        /// <summary> 
        /// 编译
        /// </summary>
        /// <returns></returns>
        public bool CompileFuncNew(CancellationTokenSource CTS)
        {
            // Runs the JSON-configured pipeline in order: read compilecfg.ini, find the project
            // file, read its paths, then CompileFile and LinkObjs. It returns false at the first
            // stage that fails.
            OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]:Insert Into CompileFunc");


            // The file is parsed as JSON into RemoteCompileCoufig. Its fields (project type,
            // sources, macros, include paths, banking, memory layout, ROM and RAM settings) drive
            // every later step.
            string compilecfgconntent = File.ReadAllText(m_projPath + "/compilecfg.ini");
            RemoteCompileCoufig compileCoufig = OperateString.JsonToObject<RemoteCompileCoufig>(compilecfgconntent);

            keilMsglist = compileCoufig.keilMsglist;
            // Sets the logPath field used by CompileFile, LinkObjs and the Check methods. The old
            // log is deleted so each build starts a fresh file, which operateLog then appends to.
            logPath = m_projPath + "\\log.txt";
            if (File.Exists(logPath)) File.Delete(logPath);

            if (!File.Exists(m_projPath + "/compilecfg.ini"))
            {
                TCE.CompileState = false;
                return false;
            }

            operateLog(logPath, "编译工程" + TCE.FileName + "\r\n", TCE);
            operateLog(logPath, "开始编译\r\n", TCE);


            // The project-file suffix depends on the project type:
            // RemoteCompileConst.KeilC51Suffix for C51 and RemoteCompileConst.KeilARMSuffix for
            // any other type.
            string keilsuffix = compileCoufig.isARMProject == COMPILETYPE.C51 ? RemoteCompileConst.KeilC51Suffix : RemoteCompileConst.KeilARMSuffix; 
            // findFileToSuffixName searches m_projPath first, then its subfolders depth-first, and
            // returns the first match. That file's folder becomes Keil_CProjectPath, the working
            // folder of every compiler and linker call.
            FileInfo keilfile = findFileToSuffixName(m_projPath, keilsuffix);
            if (null != keilfile)
            {
                Keil_CProjectPath = keilfile.DirectoryName;

                // Fills the four path fields. As a side effect it creates the object and listing
                // folders beside the project file if they are missing. The output name becomes the
                // client's HexName.
                GetPathFromKeilFile(keilfile.FullName, out listpathFromKeil, out objpathFromKeil, out hexnameFromKeil, out icNameFromKeil);
                TCE.HexName = hexnameFromKeil;

            }
            else
            {
                // Without a project file there are no output paths to compile into, so the build
                // stops after logging which suffix was missing.
                operateLog(logPath, keilsuffix + "文件未找到!", TCE);
                return false;
            }

            //compile
            if (!CompileFile(compileCoufig)) return false;
            //link
            if (!LinkObjs(compileCoufig)) return false;


            return true;
        }
        /// <summary> 
        /// 编译
        /// </summary>
        /// <returns></returns>
        public bool CompileFuncOld(CancellationTokenSource CTS)
        {

            // Older pipeline, used when only compilecfg.txt exists. It finds the .cgen file and
            // the .uvproj file in its Project folder. It reads groups, files, memory model,
            // banking and defines from the project XML by string search. For the C51 tool set it
            // then runs compile.bat once per source file and link.bat once, reading the .lst and
            // link listing files to count errors. CTS is checked before parsing, before compiling
            // and before linking. For any other ToolSet value nothing is compiled, and only the
            // temporary-file cleanup runs before it returns true.
            OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]:Insert Into CompileFunc");

            string cgenfilePath = m_projPath;

            //编译
            string finalpara = "";
            string include = "";
            string filepath = "";

            // The suffix is passed without a dot because findFileToSuffixName compares the exact
            // text after the last dot. HexName is the .cgen name without extension. If no .cgen
            // file exists, cgenfile is null, GetKeilfilePath then returns an empty path, and the
            // FileStream inside the try block below throws, so the build fails there.
            string cgenfile = findFileToSuffixName(cgenfilePath, "cgen")?.ToString();
            TCE.HexName = Path.GetFileNameWithoutExtension(cgenfile);
            // This local logPath hides the field of the same name, so everything this method logs
            // goes to <project>\log.txt through the local.
            string logPath = cgenfilePath+"\\log.txt";
            if (File.Exists(logPath)) File.Delete(logPath);
            //解析配置文件
            Compilecfg compileCoufig = parseConfig(cgenfilePath + "/compilecfg.txt");
            if (null == compileCoufig)
            {
                operateLog(logPath, "配置文件解析错误！\r\n", TCE);
                return false;
            }

            // keilMsglist is rebuilt from the project XML, because MainGetBankLinkParam needs it
            // for a banked link. bCollection collects only the files that are really compiled.
            keilMsglist = new List<KeilMsg>();
            Keil keil = new Keil();
            List<KeilFileMsg> bCollection = new List<KeilFileMsg>();

            //编译输出obj文件的目录
            String outputobjpath = (cgenfilePath + "\\Project\\");
            //盘符切换
            outputobjpath = outputobjpath.Insert(outputobjpath.IndexOf(':') + 1, "& cd ");

            ProcessStartInfo pi = new ProcessStartInfo();

            Process proc = new Process();

            pi.CreateNoWindow = true;
            pi.UseShellExecute = false;


            OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]: Parse Keil Object");

            //读取配置文件中参数并添加到keil.cs中
            FileStream fs = null;
            StreamReader reader = null;
            FileStream aFs = null;
            StreamWriter writer = null;
            // First cancellation point. A request made before parsing ends the build before the
            // project file is read.
            if (CTS.IsCancellationRequested)
            {
                TCE.CompileState = false;
                return false;
            }
            try
            {
                string keilfilepath = Path.GetDirectoryName(cgenfile);
                // GetKeilfilePath looks only in the Project subfolder of the .cgen file's folder.
                // An empty result makes the FileStream below throw, and the catch turns that into
                // a failed build.
                string projectfile = GetKeilfilePath(keilfilepath);

                string content = "";
                string fileconntent = string.Empty;
                string memoryModelString = "";
                int indexOfMemoryModel = 0;
                int indexOfendMemoryModel = 0;

                string useCBString = "";

                //先获取到sourcefile信息
                int filecoutn = bCollection.Count;
                if (filecoutn > 0)
                {
                    bCollection.Clear();
                }
                fs = new FileStream(projectfile, FileMode.Open, FileAccess.Read);
                // The project file is decoded as GB2312, so group and file names in that code page
                // come through the string searches intact.
                reader = new StreamReader(fs, Encoding.GetEncoding("GB2312"));

                fileconntent = reader.ReadToEnd();
                // Memory model, banking, include path, interrupt vector, defines, classes and
                // segments are read only for the MCS-51 tool set. Each Substring here assumes its
                // start and end tags exist. A missing <Target51Misc>, <RCB>, <C51> or <Lx51>
                // section gives IndexOf -1, Substring throws, and the catch fails the whole build.
                if (fileconntent.Contains("<ToolsetName>MCS-51</ToolsetName>"))
                {
                    #region 处理C51工具设置中多bank参数

                    indexOfMemoryModel = fileconntent.IndexOf("<Target51Misc>");
                    indexOfendMemoryModel = fileconntent.IndexOf("</Target51Misc>");
                    memoryModelString = fileconntent.Substring(indexOfMemoryModel, indexOfendMemoryModel - indexOfMemoryModel);

                    if (memoryModelString.Contains("<MemoryModel>"))
                    {
                        indexOfMemoryModel = memoryModelString.IndexOf("<MemoryModel>");
                        indexOfendMemoryModel = memoryModelString.IndexOf("</MemoryModel>");
                        content = memoryModelString.Substring(indexOfMemoryModel, (indexOfendMemoryModel + "</MemoryModel>".Length) - indexOfMemoryModel);
                        // content still includes the tags, for example
                        // "<MemoryModel>1</MemoryModel>". The tags hold no digits, so "0" gives
                        // SMALL, "2" gives LARGE, and any other value, such as 1, gives COMPACT.
                        if (content.Contains("0"))
                        {

                            keil.memorymodel = "SMALL";

                        }
                        else if (content.Contains("2"))
                        {
                            keil.memorymodel = "LARGE";

                        }
                        else
                        {
                            keil.memorymodel = "COMPACT";

                        }

                    }
                    if (memoryModelString.Contains("<useCB>"))
                    {
                        indexOfMemoryModel = memoryModelString.IndexOf("<useCB>");
                        indexOfendMemoryModel = memoryModelString.IndexOf("</useCB>");
                        useCBString = memoryModelString.Substring(indexOfMemoryModel + "<useCB>".Length, indexOfendMemoryModel - "<useCB>".Length - indexOfMemoryModel);
                        // Any non-empty value other than "0" counts as banking on. Later steps
                        // test useCB with Convert.ToInt32(...) > 0, and only "0" or "1" is ever
                        // stored here.
                        if (string.IsNullOrEmpty(useCBString) || useCBString.Equals("0"))
                        {
                            keil.useCB = "0";
                        }
                        else
                        {
                            keil.useCB = "1";
                        }
                    }

                    string bankStartString = "";
                    string bankEndString = "";
                    //BankStartAddr
                    indexOfMemoryModel = memoryModelString.IndexOf("<RCB>");
                    indexOfendMemoryModel = memoryModelString.IndexOf("</RCB>");
                    // The whole <RCB> block, closing tag included, is cut out and copied to
                    // bankEndString. Both the start address and the size are then searched inside
                    // that one block.
                    bankStartString = memoryModelString.Substring(indexOfMemoryModel, (indexOfendMemoryModel + "</RCB>".Length) - indexOfMemoryModel);
                    bankEndString = bankStartString;
                    //BankStartAddr
                    indexOfMemoryModel = bankStartString.IndexOf("<StartAddress>");
                    indexOfendMemoryModel = bankStartString.IndexOf("</StartAddress>");
                    bankStartString = bankStartString.Substring(indexOfMemoryModel + "<StartAddress>".Length, indexOfendMemoryModel - "<StartAddress>".Length - indexOfMemoryModel);
                    // A zero or empty start address becomes "0x0000". The <Size> value below is
                    // stored as BankEndAddr, with "0xFFFF" as the default. Both later form
                    // BANKAREA (start, end) for link.bat.
                    if (string.IsNullOrEmpty(bankStartString) || bankStartString.Equals("0x0"))
                    {
                        keil.BankStartAddr = "0x0000";
                    }
                    else
                    {
                        keil.BankStartAddr = bankStartString;
                    }
                    //BankEndAddr
                    indexOfMemoryModel = bankEndString.IndexOf("<Size>");
                    indexOfendMemoryModel = bankEndString.IndexOf("</Size>");
                    bankStartString = bankEndString.Substring(indexOfMemoryModel + "<Size>".Length, indexOfendMemoryModel - "<Size>".Length - indexOfMemoryModel);
                    if (string.IsNullOrEmpty(bankStartString))
                    {
                        keil.BankEndAddr = "0xFFFF";
                    }
                    else
                    {
                        keil.BankEndAddr = bankStartString;
                    }



                    #endregion 处理C51工具设置中多bank参数

                    indexOfMemoryModel = fileconntent.IndexOf("<C51>");
                    indexOfendMemoryModel = fileconntent.IndexOf("</C51>");
                    memoryModelString = fileconntent.Substring(indexOfMemoryModel, indexOfendMemoryModel - indexOfMemoryModel);

                    if (memoryModelString.Contains("<IncludePath>"))
                    {
                        indexOfMemoryModel = memoryModelString.IndexOf("<IncludePath>");
                        indexOfendMemoryModel = memoryModelString.IndexOf("</IncludePath>");
                        keil.incluPath = memoryModelString.Substring(indexOfMemoryModel + "<IncludePath>".Length, indexOfendMemoryModel - "<IncludePath>".Length - indexOfMemoryModel);

                    }
                    if (memoryModelString.Contains("<UseInterruptVector>"))
                    {
                        indexOfMemoryModel = memoryModelString.IndexOf("<UseInterruptVector>");
                        indexOfendMemoryModel = memoryModelString.IndexOf("</UseInterruptVector>");
                        keil.IsUseInteruptvector = memoryModelString.Substring(indexOfMemoryModel + "<UseInterruptVector>".Length, indexOfendMemoryModel - "<UseInterruptVector>".Length - indexOfMemoryModel);
                    }
                    if (memoryModelString.Contains("<InterruptVectorAddress>"))
                    {
                        indexOfMemoryModel = memoryModelString.IndexOf("<InterruptVectorAddress>");
                        indexOfendMemoryModel = memoryModelString.IndexOf("</InterruptVectorAddress>");

                        keil.interruptvector = memoryModelString.Substring(indexOfMemoryModel + "<InterruptVectorAddress>".Length, indexOfendMemoryModel - "<InterruptVectorAddress>".Length - indexOfMemoryModel);
                        // The project stores the vector address in decimal, and ToHex rewrites it
                        // for the command line. For example, "32768" becomes "0x8000", and "0"
                        // becomes "0x0", which the compile step treats as no INTVECTOR option. A
                        // non-numeric value makes Convert.ToUInt32 throw and fails the parse.
                        keil.interruptvector = ToHex(Convert.ToUInt32(keil.interruptvector));
                    }
                    if (memoryModelString.Contains("<Define>"))
                    {
                        indexOfMemoryModel = memoryModelString.IndexOf("<Define>");
                        indexOfendMemoryModel = memoryModelString.IndexOf("</Define>");
                        // The defines go into the local include, which becomes the DEFINE(...)
                        // option of every C51 compile below.
                        include = memoryModelString.Substring(indexOfMemoryModel + "<Define>".Length, indexOfendMemoryModel - "<Define>".Length - indexOfMemoryModel);


                    }
                    indexOfMemoryModel = fileconntent.IndexOf("<Lx51>");
                    indexOfendMemoryModel = fileconntent.IndexOf("</Lx51>");
                    memoryModelString = fileconntent.Substring(indexOfMemoryModel, indexOfendMemoryModel - indexOfMemoryModel);
                    if (memoryModelString.Contains("<UserClasses>"))
                    {
                        indexOfMemoryModel = memoryModelString.IndexOf("<UserClasses>");
                        indexOfendMemoryModel = memoryModelString.IndexOf("</UserClasses>");

                        keil.memorylayout = memoryModelString.Substring(indexOfMemoryModel + "<UserClasses>".Length, indexOfendMemoryModel - "<UserClasses>".Length - indexOfMemoryModel);
                        // Newlines are removed because these values end up inside a single quoted
                        // batch argument, CLASSES(...) or SEGMENTS(...).
                        keil.memorylayout = keil.memorylayout.Replace("\n", "");


                    }
                    if (memoryModelString.Contains("<UserSection>"))
                    {
                        indexOfMemoryModel = memoryModelString.IndexOf("<UserSection>");
                        indexOfendMemoryModel = memoryModelString.IndexOf("</UserSection>");
                        keil.segments = memoryModelString.Substring(indexOfMemoryModel + "<UserSection>".Length, indexOfendMemoryModel - "<UserSection>".Length - indexOfMemoryModel);
                        keil.segments = keil.segments.Replace("\n", "");

                    }
                }
                #region 追加文件(源文件、头文件)以及文件组
                // Groups and files are read line by line. A <GroupName> line opens a new KeilMsg.
                // Each <FileType> line is expected to have its <FileName> on the line before and
                // its <FilePath> on the line after, and the record is attached to the most recent
                // group. Files listed before the first group are attached to no group.
                if (fileconntent.Contains("<Groups>"))
                {
                    indexOfMemoryModel = fileconntent.IndexOf("<Groups>");
                    indexOfendMemoryModel = fileconntent.IndexOf("</Groups>");
                    memoryModelString = fileconntent.Substring(indexOfMemoryModel, indexOfendMemoryModel - indexOfMemoryModel);



                    string[] strs = memoryModelString.Split('\n');
                    string fileName = "", filetype = "";
                    int j = 0;
                    for (int i = 0; i < strs.Length; i++)
                    {
                        if (strs[i].Contains("<GroupName>"))
                        {
                            indexOfMemoryModel = strs[i].IndexOf("<GroupName>");
                            indexOfendMemoryModel = strs[i].IndexOf("</GroupName>");
                            fileName = strs[i].Substring(indexOfMemoryModel + "<GroupName>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<GroupName>".Length);
                            KeilMsg keilMsg = new KeilMsg();
                            keilMsg.GroupName = fileName;
                            keilMsglist.Add(keilMsg);
                        }

                        KeilFileMsg keilFileMsg = null;
                        // Type 4 files are not compiled. Their paths are gathered in filepath as a
                        // comma list, first "p1", then "p1,p2", and added to the object list at
                        // link time.
                        if (strs[i].Contains("<FileType>4</FileType>"))
                        {
                            if (null == keilFileMsg) keilFileMsg = new KeilFileMsg();
                            if (j == 0)
                            {
                                indexOfMemoryModel = strs[i + 1].IndexOf("<FilePath>");
                                indexOfendMemoryModel = strs[i + 1].IndexOf("</FilePath>");
                                filepath = strs[i + 1].Substring(indexOfMemoryModel + "<FilePath>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FilePath>".Length);

                            }
                            else
                            {
                                indexOfMemoryModel = strs[i + 1].IndexOf("<FilePath>");
                                indexOfendMemoryModel = strs[i + 1].IndexOf("</FilePath>");
                                filepath = filepath + "," + strs[i + 1].Substring(indexOfMemoryModel + "<FilePath>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FilePath>".Length);

                            }
                            j++;
                            // indexOfMemoryModel still points into strs[i + 1] from the branch
                            // above, so FilePath gets only this entry's path, not the collected
                            // list.
                            keilFileMsg.FilePath= strs[i + 1].Substring(indexOfMemoryModel + "<FilePath>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FilePath>".Length);

                            indexOfMemoryModel = strs[i - 1].IndexOf("<FileName>");
                            indexOfendMemoryModel = strs[i - 1].IndexOf("</FileName>");
                            fileName = strs[i - 1].Substring(indexOfMemoryModel + "<FileName>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FileName>".Length);
                            keilFileMsg.FileName=fileName;

                            indexOfMemoryModel = strs[i].IndexOf("<FileType>");
                            indexOfendMemoryModel = strs[i].IndexOf("</FileType>");
                            filetype = strs[i].Substring(indexOfMemoryModel + "<FileType>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FileType>".Length);
                            keilFileMsg.FileType=filetype;
                        }
                        else if (strs[i].Contains("<FileType>1</FileType>") || strs[i].Contains("<FileType>2</FileType>"))
                        {
                            // Types 1 and 2 are the files actually compiled. They go into
                            // bCollection, which the compile loop walks, and into the current
                            // group.
                            if (null == keilFileMsg) keilFileMsg = new KeilFileMsg();
                            indexOfMemoryModel = strs[i + 1].IndexOf("<FilePath>");
                            indexOfendMemoryModel = strs[i + 1].IndexOf("</FilePath>");
                            keilFileMsg.FilePath = strs[i + 1].Substring(indexOfMemoryModel + "<FilePath>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FilePath>".Length);

                            indexOfMemoryModel = strs[i - 1].IndexOf("<FileName>");
                            indexOfendMemoryModel = strs[i - 1].IndexOf("</FileName>");
                            fileName = strs[i - 1].Substring(indexOfMemoryModel + "<FileName>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FileName>".Length);
                            keilFileMsg.FileName = fileName;

                            indexOfMemoryModel = strs[i].IndexOf("<FileType>");
                            indexOfendMemoryModel = strs[i].IndexOf("</FileType>");
                            filetype = strs[i].Substring(indexOfMemoryModel + "<FileType>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FileType>".Length);
                            keilFileMsg.FileType = filetype;
                            bCollection.Add(keilFileMsg);
                        }
                        else if (strs[i].Contains("<FileType>5</FileType>"))
                        {
                            if (null == keilFileMsg) keilFileMsg = new KeilFileMsg();
                            indexOfMemoryModel = strs[i + 1].IndexOf("<FilePath>");
                            indexOfendMemoryModel = strs[i + 1].IndexOf("</FilePath>");
                            // Type 5 entries are attached to the group but not compiled. Their
                            // path is assigned to filepath, which feeds the extra link inputs.
                            filepath = strs[i + 1].Substring(indexOfMemoryModel + "<FilePath>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FilePath>".Length);
                            keilFileMsg.FilePath = filepath;

                            indexOfMemoryModel = strs[i - 1].IndexOf("<FileName>");
                            indexOfendMemoryModel = strs[i - 1].IndexOf("</FileName>");
                            fileName = strs[i - 1].Substring(indexOfMemoryModel + "<FileName>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FileName>".Length);
                            keilFileMsg.FileName = fileName;

                            indexOfMemoryModel = strs[i].IndexOf("<FileType>");
                            indexOfendMemoryModel = strs[i].IndexOf("</FileType>");
                            filetype = strs[i].Substring(indexOfMemoryModel + "<FileType>".Length, indexOfendMemoryModel - indexOfMemoryModel - "<FileType>".Length);
                            keilFileMsg.FileType = filetype;

                        }
                        // keilFileMsg is created fresh for each line and stays null for lines that
                        // are not file types, so only real file records reach the group list.
                        if (keilMsglist.Count > 0)
                        {
                            if (null == keilFileMsg) continue;
                            keilMsglist[keilMsglist.Count - 1].sourcefilelist.Add(keilFileMsg);
                        }

                    }

                }
                #endregion 追加文件(源文件、头文件)以及文件组
                //是否使用banControl以及选择库文件
                UpdateKeilMsglistBankProperty(fileconntent, keilMsglist);

                OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]: Parse Keil Object Success");
            }
            catch (Exception ex)
            {
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                TCE.CompileState = false;
                return false;
            }
            finally
            {
                // These closes run on every path, including the early return from the catch above.
                if (!(null == fs)) fs.Close();
                if (!(null == reader)) reader.Close();
                if (!(null == aFs)) aFs.Close();
                if (!(null == writer)) writer.Close();
            }




            OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]:Perform Compilation");

            // Second cancellation point, between parsing and compilation.
            if (CTS.IsCancellationRequested)
            {
                TCE.CompileState = false;
                return false;
            }

            int countWarning = 0, countErrors = 0;
            string batContent = "";
            //编译

            //删除obj和lst文件
            if ("C51".Equals(compileCoufig.ToolSet))
            {
                #region try..catch Block
                // Old .obj and .lst files are removed first, so result parsing and the link only
                // see files from this run. A missing Output or List folder makes GetFiles throw
                // and fails the build.
                try
                {
                    DirectoryInfo TheFolder = null;
                    FileInfo[] FileList = null;
                    TheFolder = new DirectoryInfo(cgenfilePath + "\\Output");
                    FileList = TheFolder.GetFiles("*.obj");
                    if (FileList.Length != 0)
                    {
                        foreach (FileInfo file in FileList)
                        {
                            File.Delete(file.FullName);

                        }
                    }
                    TheFolder = new DirectoryInfo(cgenfilePath + "\\List");
                    FileList = TheFolder.GetFiles("*.lst");
                    if (FileList.Length != 0)
                    {
                        foreach (FileInfo file in FileList)
                        {
                            File.Delete(file.FullName);

                        }
                    }

                }
                catch (Exception ex)
                {
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                    TCE.CompileState = false;
                    return false;
                }
                #endregion 删除obj和lst文件
                // a.txt receives the project's include path. Its full path is passed to
                // compile.bat and link.bat as the last argument, and it is deleted again at the
                // end of this method.
                batContent = cgenfilePath + "\\a.txt";

                #region try..catch Block
                try
                {

                    aFs = new FileStream(batContent, FileMode.Create, FileAccess.Write);

                    using (writer = new StreamWriter(aFs, Encoding.GetEncoding("GB2312")))
                    {
                        writer.Write(keil.incluPath);

                    }

                }
                catch (Exception ex)
                {
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                    TCE.CompileState = false;
                    return false;
                }

                finally
                {
                    if (!(null == aFs)) fs.Close();
                    if (!(null == writer)) writer.Close();
                }
                #endregion

                bool isValid = true;
                string incluInterruptVectorAddress = "";
                // An interrupt vector of "0x0" adds no INTVECTOR option. DEFINE(...) is always
                // appended, even when include is empty, which gives for example "
                // INTVECTOR(0x8000) DEFINE(X)" or just " DEFINE()".
                if (!string.IsNullOrEmpty(keil.interruptvector))
                {
                    if (!keil.interruptvector.Equals("0x0"))
                        incluInterruptVectorAddress = " INTVECTOR(" + keil.interruptvector + ")";
                }
                incluInterruptVectorAddress=incluInterruptVectorAddress + " DEFINE(" + include + ")";


                operateLog(logPath, "编译工程" + TCE.FileName + "\r\n", TCE);
                operateLog(logPath, "开始编译\r\n", TCE);

                // Each type 1 or 2 file is compiled separately through compile.bat. Its arguments
                // are positional: the drive-and-cd target, the OBJECT or SRC option, the source
                // path, the base name, the compiler folder, the options, the memory model, the
                // a.txt path and the compile type.
                for (int i = 0; i < bCollection.Count; i++)
                {
                    #region compile command

                    string temp = bCollection[i].FilePath;

                    FileInfo fileinfo = new FileInfo(temp);
                    string commandline = "";
                    string outFile = "";
                    //编译类型,文件后缀决定编译命令
                    string CompileType = "C51";

                    // outFile is the file name up to its first dot, so "main.c" gives "main" and
                    // "a.b.c" gives "a". It names the .obj, .SRC and .lst files. A name without a
                    // dot makes Remove(-1) throw an ArgumentOutOfRangeException, which this method
                    // does not catch.
                    outFile = fileinfo.Name.Remove(fileinfo.Name.IndexOf("."));
                    // Assembler sources are matched by substring, so any name that contains "ASM"
                    // is also built as A51.
                    if (fileinfo.Name.Contains(".A51") || fileinfo.Name.Contains(".a51")
                        || fileinfo.Name.Contains(".asm")|| fileinfo.Name.Contains("ASM"))
                    {
                        CompileType = "A51";
                    }

                    string objKeyMsg = " OBJECT(../Output/" + outFile + ".obj)";

                    #endregion compile command
                    try
                    {
                        //C51带有混准编译
                        if (bCollection[i].bHybridCompilation && CompileType.Equals("C51"))
                        {
                            // A file flagged for hybrid compilation (see
                            // UpdateKeilMsglistBankProperty) is first compiled to
                            // ..\Output\<name>.SRC. It is then run through compile.bat again with
                            // type SRC to assemble that file. CompileType stays "SRC" afterwards,
                            // so the log line below says compiling.
                            objKeyMsg = " SRC(..\\Output\\" + outFile + ".SRC)";
                            commandline = "\"" + outputobjpath + "\"" + objKeyMsg + " " + temp + " " + outFile + " " + "\"" + compileCoufig.CompileCMDPath + "\\" + "\" \"" + incluInterruptVectorAddress + "\" \"" + keil.memorymodel + "\" \"" + m_projPath + "\\a.txt" + "\" \"" + CompileType + "\"";
                            compileAction(pi, proc, commandline);

                            CompileType = "SRC";
                            objKeyMsg = @" ..\Output\" + outFile + ".SRC";
                            commandline = "\"" + outputobjpath + "\"" + objKeyMsg + " " + temp + " " + outFile + " " + "\"" + compileCoufig.CompileCMDPath + "\\" + "\" \"" + incluInterruptVectorAddress + "\" \"" + keil.memorymodel + "\" \"" + m_projPath + "\\a.txt" + "\" \"" + CompileType + "\"";
                            compileAction(pi, proc, commandline);
                        }
                        else
                        {

                            commandline = "\"" + outputobjpath + "\"" + objKeyMsg + " " + temp + " " + outFile + " " + "\"" + compileCoufig.CompileCMDPath + "\\" + "\" \"" + incluInterruptVectorAddress + "\" \"" + keil.memorymodel + "\" \"" + m_projPath + "\\a.txt" + "\" \"" + CompileType + "\"";
                            compileAction(pi, proc, commandline);
                        }
                        // CompileType is "A51" only for assembler sources, so the log says
                        // assembling for them and compiling for C and hybrid sources.
                        if (CompileType.Equals("A51"))
                            operateLog(logPath, "\nassembling " + fileinfo.Name + "\r\n", TCE);
                        else
                            operateLog(logPath, "\ncompiling " + fileinfo.Name + "\r\n", TCE);
                        //读取编译结果
                        string path = "";
                        string logcont;


                        // The listing is read from <project>\List\<name>.lst, with an encoding
                        // guessed by GetFileType. A missing file lands in the inner catch and
                        // marks the build invalid.
                        path = cgenfilePath + "\\List\\" + outFile + ".lst";
                        #region try..catch Block
                        try
                        {


                            Encoding encoding = GetFileType(path);

                            string[] logcontent = File.ReadAllLines(path, encoding);

                            for (int k = 0; k < logcontent.Length; k++)
                            {
                                // A line counts only if it starts with "***", names a WARNING or
                                // an ERROR other than the "ERROR(S)" total, and does not mention
                                // LX51, C51 or ASSEMBLY COMPLETE. Because && binds tighter than
                                // ||, the test reads: (WARNING or (ERROR and not ERROR(S))) and
                                // starts with "***".
                                bool skipLine = true;
                                if ((logcontent[k].Contains("WARNING") || logcontent[k].Contains("ERROR") && !logcontent[k].Contains("ERROR(S)"))
                                    && logcontent[k].StartsWith("***"))
                                {
                                    skipLine = logcontent[k].Contains("LX51") || logcontent[k].Contains("C51") || logcontent[k].Contains("ASSEMBLY COMPLETE");
                                }

                                if (!skipLine)
                                {
                                    // Warnings are counted directly, but an error line must also
                                    // contain LINE and IN. Each accepted line is logged together
                                    // with the line after it.
                                    if (logcontent[k].Contains("WARNING"))
                                    {
                                        countWarning++;
                                    }
                                    else if (logcontent[k].Contains("ERROR") && !logcontent[k].Contains("ERROR(S)")
                                        && logcontent[k].StartsWith("***")
                                        && logcontent[k].Contains("LINE")
                                        && logcontent[k].Contains("IN"))
                                    {
                                        countErrors++;
                                    }

                                    for (int m = k; m < k + 2; m++)
                                    {
                                        if (m < logcontent.Length)
                                        {
                                            operateLog(logPath, logcontent[m] + "\r\n", TCE);
                                        }
                                    }
                                }

                                // The compiler's summary line decides validity. For "C51
                                // COMPILATION COMPLETE.  1 WARNING(S),  2 ERROR(S)", splitting on
                                // "," and "ERROR(S)" leaves "  2 " as result[1]. Convert.ToInt32
                                // reads it as 2, and the build is marked invalid.
                                if (logcontent[k].Contains("ERROR") && logcontent[k].Contains("COMPILATION COMPLETE"))
                                {
                                    logcont = logcontent[k];
                                    string[] stringSeparators = new string[] { ",", "ERROR(S)" };
                                    string[] result = logcont.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                    if (Convert.ToInt32(result[1]) > 0)
                                    {
                                        isValid = false;
                                    }
                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            operateLog(logPath, "编译失败! \r\n", TCE);
                            OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                            OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                            TCE.CompileState = false;
                            isValid = false;
                        }

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        operateLog(logPath, "编译失败! \r\n", TCE);
                        OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                        OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                        TCE.CompileState = false;
                        isValid = false;
                    }
                    finally
                    {
                        // proc is closed after every file, and the same object is reused by the
                        // next compileAction and by the link.
                        if (!(null == proc)) proc.Close();
                    }
                }
                OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]:Compilation Success");
                // Errors from any file block the link. With warnings only, the build goes on and
                // the counts are written to the log.
                if (!isValid)
                {
                    operateLog(logPath, "编译失败!" + countErrors + "(Errors)," + countWarning + "(Warnings)\r\n", TCE);
                    TCE.CompileState = false;
                    return false;
                }
                else if (countWarning > 0)
                {
                    operateLog(logPath, "编译成功！！" + countErrors + "(Errors)," + countWarning + "(Warnings)", TCE);
                }
                OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]:Execute the link");

                // Third cancellation point, after compilation and before the link.
                if (CTS.IsCancellationRequested)
                {
                    TCE.CompileState = false;
                    return false;
                }

                // CLASSES(...) is always passed to link.bat, even when memorylayout is empty.
                string incluMemoryLayout = "CLASSES (" + keil.memorylayout + ")";

                //编译
                finalpara = " \"" + Path.GetFileNameWithoutExtension(cgenfile) + "\"";


                // link.bat is expected in the server's base folder. The trailing-separator check
                // avoids a doubled backslash.
                pi.FileName = AppDomain.CurrentDomain.BaseDirectory;
                if (pi.FileName.EndsWith("\\"))
                    pi.FileName = AppDomain.CurrentDomain.BaseDirectory + "link.bat";
                else pi.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\" + "link.bat";

                // link.bat arguments are positional and each is quoted: drive-and-cd target, .cgen
                // base name, compiler folder, CLASSES(...), object list, then SEGMENTS, BANKAREA
                // and the merge option, and finally the a.txt path. Any of the three options that
                // is not used is passed as the word null.
                pi.Arguments = "\"" + outputobjpath + "\"" + finalpara + " ";
                pi.Arguments = pi.Arguments + " \"" + compileCoufig.CompileCMDPath + "\"";
                pi.Arguments = pi.Arguments + " \"" + incluMemoryLayout + "\"";

                if (!string.IsNullOrEmpty(cgenfile))
                {
                    if (File.Exists(cgenfile))
                    {
                        batContent = Path.GetDirectoryName(cgenfile) + "\\Output";
                        // The objects come from the Output folder beside the .cgen file. If that
                        // folder does not exist, no object-list argument is added and the link
                        // command is built without one.
                        if (Directory.Exists(batContent))
                        {
                            string[] files = Directory.GetFiles(batContent, "*.obj");

                            string b = "";
                            if (files.Length > 0)
                            {
                                // With banking on, MainGetBankLinkParam wraps each object in its
                                // bank, for example BANK0 {"x.obj"},COMMON {"y.obj"}, and the type
                                // 4 and type 5 paths in filepath are wrapped the same way. Without
                                // banking, the objects are quoted and joined by commas, and
                                // filepath is appended as it is.
                                if (!string.IsNullOrEmpty(keil.useCB) && Convert.ToInt32(keil.useCB) > 0)
                                {
                                    b = MainGetBankLinkParam(files);
                                    if (null != filepath && "" != filepath)
                                    {
                                        string[] includeArray = filepath.Split(',', '，');
                                        if (includeArray.Length > 0)
                                        {
                                            b = b + "," + MainGetBankLinkParam(includeArray);
                                        }
                                    }


                                }
                                else
                                {
                                    b = GetObjs(files);
                                    if (null != filepath && "" != filepath)
                                    {
                                        b = b + "," + filepath;
                                    }
                                }

                            }


                            // An empty list means no .obj was produced, so the build fails before
                            // linking.
                            if (string.IsNullOrEmpty(b))
                            {
                                operateLog(logPath, "obj文件路径不存在，请检查工程是否生成！! \r\n", TCE);
                                return false;
                            }

                            finalpara = "\"" + b + "\"";

                            pi.Arguments = pi.Arguments + " " + finalpara;
                        }
                    }
                    else
                    {
                        operateLog(logPath, "cgen文件路径不存在，请检查工程是否生成！\r\n", TCE);
                        TCE.CompileState = false;
                        return false;
                    }
                }
                else
                {
                    operateLog(logPath, "文件路径不存在，请检查工程是否生成！\r\n", TCE);
                    TCE.CompileState = false;
                    return false;
                }

                if (!string.IsNullOrEmpty(keil.segments))
                {
                    string incluSegmentsStr = "SEGMENTS (" + keil.segments + ")";
                    finalpara = "\"" + incluSegmentsStr + "\"";
                    pi.Arguments = pi.Arguments + " " + finalpara;
                }
                else
                {
                    finalpara = "\"null\"";
                    pi.Arguments = pi.Arguments + " " + finalpara;
                }
                if (!string.IsNullOrEmpty(keil.useCB) && Convert.ToInt32(keil.useCB) > 0)
                {
                    string incluSegmentsStr = "BANKAREA (" + keil.BankStartAddr + ", " + keil.BankEndAddr + ")";
                    finalpara = "\"" + incluSegmentsStr + "\"";
                    pi.Arguments = pi.Arguments + " " + finalpara;
                }
                else
                {
                    finalpara = "\"null\"";
                    pi.Arguments = pi.Arguments + " " + finalpara;
                }
                if (!string.IsNullOrEmpty(keil.useCB) && Convert.ToInt32(keil.useCB) > 0)
                {
                    string incluSegmentsStr = "H386  MERGE32K ";
                    finalpara = "\"" + incluSegmentsStr + "\"";
                    pi.Arguments = pi.Arguments + " " + finalpara;
                }
                else
                {
                    finalpara = "\"null\"";
                    pi.Arguments = pi.Arguments + " " + finalpara;
                }


                // proc.StartInfo refers to the same pi object, so the a.txt argument appended on
                // the next line is still part of the command that starts.
                proc.StartInfo = pi;
                try
                {
                    pi.Arguments = pi.Arguments + " \"" + m_projPath + "\\a.txt" + "\"";

                    proc.Start();
                    // The link gets at most 20 seconds. Either way, the result is then judged from
                    // the listing file below.
                    proc.WaitForExit(20000);



                    OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]:Link Success");

                }
                catch (Exception ex)
                {

                    operateLog(logPath, "编译失败！\r\n", TCE);
                    TCE.CompileState = false;
                    isValid = false;
                }
                finally
                {
                    if (!(null == proc)) proc.Close();
                }

                batContent = m_projPath + "\\Output\\" + Path.GetFileNameWithoutExtension(cgenfile) + ".txt";
                if (File.Exists(batContent))
                {
                    int errsnum = 0;
                    try
                    {


                        Encoding encoding = GetFileType(batContent);

                        string[] logcontent = File.ReadAllLines(batContent, encoding);
                        for (int p = 0; p < logcontent.Length; p++)
                        {

                            if (logcontent[p].Contains("LX51 LINKER/LOCATER")
                                || logcontent[p].Contains("8051")
                                || logcontent[p].Contains("ASSEMBLY COMPLETE")
                                ) continue;
                            string t = "";
                            // errsnum counts only the errors seen before the summary line, so the
                            // rewritten summary covers the link errors listed above it.
                            if (logcontent[p].Contains("LX51 RUN COMPLETE."))
                            {
                                t = "RUN COMPLETE.  " + countWarning.ToString() + " WARNING(S),  " + errsnum + " ERROR(S)";

                            }
                            else if (logcontent[p].Contains("COPYRIGHT "))
                            {
                                t = " ";

                            }
                            else if (logcontent[p].Contains("INTEL "))
                            {
                                t = logcontent[p].Replace("INTEL ", "");

                            }
                            else
                            {

                                // A line with " ERROR " and a colon fails the build. A line with "
                                // WARNING " and a colon adds to countWarning, which the summary
                                // uses.
                                if (logcontent[p].Contains(" ERROR ") && logcontent[p].Contains(":"))
                                {
                                    errsnum++;
                                    TCE.CompileState = false;
                                    isValid = false;
                                }
                                else if (logcontent[p].Contains(" WARNING ") && logcontent[p].Contains(":"))
                                {
                                    countWarning++;

                                }
                                t = logcontent[p];

                            }


                            //写入消息
                            operateLog(logPath, t + "\r\n", TCE);
                        }
                        operateLog(logPath, "编译完成！\r\n", TCE);
                    }
                    catch (Exception ex)
                    {
                        OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                        OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                        TCE.CompileState = false;
                        isValid = false;
                    }



                }
                //链接失败
                if (!isValid) return false;


            }
            #region try..catch Block
            // a.txt and b.txt are scratch files in the project folder, deleted whenever the method
            // gets this far, for C51 and other tool sets alike.
            try
            {//删除文件
                DirectoryInfo TheFolder = new DirectoryInfo(cgenfilePath);
                FileInfo[] FileList = TheFolder.GetFiles();
                //遍历文件夹
                foreach (FileInfo file in FileList)
                {
                    if (file.Name == "a.txt" || file.Name == "b.txt") file.Delete();
                }
            }
            catch (Exception ex)
            {
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                TCE.CompileState = false;
                return false;
            }
            #endregion
            OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]:CompileFunc Success");
            return true;
        }


        /// <summary>
        /// Compiles each entry of compileCoufig.sourceFileMsg with the tool for the project type,
        /// running each tool directly through UseCompileCmd in Keil_CProjectPath. After each file
        /// it reads the listing, or for ARM the captured error text, and adds its errors and
        /// warnings to the method totals and to CountsOfWarning. A failing file does not stop the
        /// loop; after all files, the method returns false if any file failed or reported errors.
        /// It needs the path fields from GetPathFromKeilFile and sets compilecmdpath for LinkObjs.
        /// </summary>
        private bool CompileFile(RemoteCompileCoufig compileCoufig)
        {
            //编译命令基础部分
            string baseCmdstr = " ";

            //编译文件全路径
            string cmdfileStr = "";

            //编译命令第一部分，编译生成obj
            string CmdPara = " OMF2 ";
            //编译命令第二部分
            string IncludeDir = " ";
            //编译命令第三部分
            string IncludePath = " ";
            //编译命令第四部分
            string cmdpara = " ";
            //编译命令第五部分
            string makeLstPara = " BROWSE DEBUG OBJECTEXTEND OPTIMIZE(8,SIZE) CODE NOCOND SYMBOLS LISTINCLUDE ";
            string makeLstCmdPara = "";
            string makeObjCmdPara = "";

            //优化等级部分
            string custom_Optimization_Level = "";

            string tLogPath = "";
            string outputobjFile = "";

            // Default optimisation when none is configured: "8" for C51, used inside
            // OPTIMIZE(8,SIZE), and "-O1" for ARM, passed as a flag.
            if (compileCoufig.isARMProject == COMPILETYPE.C51) custom_Optimization_Level = string.IsNullOrEmpty(compileCoufig.optimizationLevel) ? "8" : compileCoufig.optimizationLevel;
            else custom_Optimization_Level = string.IsNullOrEmpty(compileCoufig.optimizationLevel) ? "-O1" : compileCoufig.optimizationLevel;

            // tLogPath is the listing folder without its trailing separator; for example ".\List\"
            // gives ".\List". ARM uses it for --asm_dir and --list_dir.
            if (!string.IsNullOrEmpty(Keil_CProjectPath))
            {
                if (!string.IsNullOrEmpty(listpathFromKeil))
                    tLogPath = Path.GetDirectoryName(listpathFromKeil);
                if (!string.IsNullOrEmpty(objpathFromKeil))
                    outputobjFile = Path.GetDirectoryName(objpathFromKeil);
            }
            bool isValid = true;
            int countWarning = 0, countErrors = 0;

            string incluInterruptVectorAddress = "";
            #region 编译预定义宏处理
            // Macros may be separated by spaces or commas. For "A B,C", C51 gets "A,B,C" for
            // DEFINE(...) and ARM gets " -DA -DB -DC". ccmAcro must not be null, because Split
            // runs on it before any check.
            string cgenacmacro = compileCoufig.ccmAcro;
            string[] sarray = cgenacmacro.Split(new string[] { " ", "," },
                                                StringSplitOptions.RemoveEmptyEntries);
            if (sarray != null && sarray.Length > 0)
            {
                cgenacmacro = "";
                for (int i = 0; i < sarray.Length; i++)
                {
                    if (compileCoufig.isARMProject == COMPILETYPE.C51)
                    {

                        if (i == 0)
                            cgenacmacro = sarray[i];
                        else
                            cgenacmacro = cgenacmacro + "," + sarray[i];
                    }
                    else
                    {
                        cgenacmacro = cgenacmacro + " -D" + sarray[i];
                    }
                }

            }
            // objDirPath locates the object folder from the project folder. ARM builds fall back
            // to objDirPath + "1.txt" when no listing was written.
            string objDirPath = Keil_CProjectPath + "\\" + objpathFromKeil;

            if (compileCoufig.isARMProject == COMPILETYPE.C51)
            {

                // For C51 the option string becomes, for example, " INTVECTOR(0x8000)
                // DEFINE(A,B)". "0x0" leaves out INTVECTOR, and an empty macro list leaves out
                // DEFINE. For ARM the string is just the -D list.
                if (!string.IsNullOrEmpty(compileCoufig.interruptvector))
                {//interruptvector
                    if (!compileCoufig.interruptvector.Equals("0x0"))
                        incluInterruptVectorAddress = " INTVECTOR(" + compileCoufig.interruptvector + ")";
                }
                if (!string.IsNullOrEmpty(cgenacmacro))
                    incluInterruptVectorAddress = incluInterruptVectorAddress + " DEFINE(" + cgenacmacro + ")";
            }
            else
            {
                incluInterruptVectorAddress = cgenacmacro;
            }
            #endregion 编译预定义宏处理



            //编译器路径
            if (compileCoufig.isARMProject == COMPILETYPE.C51) compilecmdpath = Config.C51CompileCMDPath;
            else compilecmdpath = Config.ArmCompileCMDPath;
            // Each iteration has its own try block, so an exception in one file is logged and
            // marks the build invalid while the other files still compile. fileWithoutSufix below
            // is the name up to its first dot, as in CompileFuncOld.
            for (int i = 0; i < compileCoufig.sourceFileMsg.Count; i++)
            {

                try
                {
                    string temp = compileCoufig.sourceFileMsg[i].FilePath;
                    FileInfo fileinfo = new FileInfo(temp);
                    //编译生成的文件名称
                    string fileWithoutSufix = fileinfo.Name.Remove(fileinfo.Name.IndexOf("."));
                    if (compileCoufig.isARMProject == COMPILETYPE.C51)
                    {
                        #region c51

                        // A C51 file marked bHybridCompilation is built in two steps. C51.exe
                        // writes <objpath><name>.SRC, then A51.exe assembles that .SRC and writes
                        // its listing as .ls1. A51 sources never take this route.
                        if (!fileinfo.Name.EndsWith("A51", StringComparison.OrdinalIgnoreCase) && compileCoufig.sourceFileMsg[i].bHybridCompilation)
                        {
                            //c编译
                            baseCmdstr = " \"" + compilecmdpath + "\\C51.exe" + " \"";
                            cmdfileStr = " \"" + temp + "\" ";
                            CmdPara = "LARGE OBJECTADVANCED OPTIMIZE(" + custom_Optimization_Level + ",SIZE) BROWSE";
                            IncludeDir = " " + getIncDir(compileCoufig.m_incluPath, Keil_CProjectPath);
                            IncludePath = " " + incluInterruptVectorAddress + " ";
                            cmdpara = "DEBUG ";
                            makeLstPara = " " + getPrint(temp, Keil_CProjectPath);
                            makeObjCmdPara = " SRC(\"" + objpathFromKeil + fileWithoutSufix + ".SRC\")";
                            makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara + IncludeDir + IncludePath + cmdpara + makeLstPara + makeObjCmdPara;

                            UseCompileCmd(Keil_CProjectPath, makeLstCmdPara);

                            //a编译 objpathFromKeil  hexnameFromKeil
                            baseCmdstr = " \"" + compilecmdpath + "\\A51.exe\"";
                            cmdfileStr = " \"" + objpathFromKeil + fileWithoutSufix + ".SRC\"";
                            CmdPara = " PR(\"" + listpathFromKeil + fileWithoutSufix + ".ls1\") EP DEBUG";

                            makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara;

                            UseCompileCmd(Keil_CProjectPath, makeLstCmdPara);
                        }
                        else
                        {
                            // A plain A51 source is assembled with SET(<memory model>), PRINT into
                            // ..\List and OBJECT into the object folder. Other C51 sources get
                            // C51.exe with OMF2, the defines, the memory model, INCDIR, the fixed
                            // listing options and the same PRINT and OBJECT targets.
                            if (fileinfo.Name.EndsWith("A51", StringComparison.OrdinalIgnoreCase))
                            {
                                baseCmdstr = " \"" + compilecmdpath + "\\A51.exe" + " \"";
                                cmdfileStr = " \"" + temp + "\" ";
                                CmdPara = " SET(" + compileCoufig.memorymodel + ")";
                                IncludeDir = " DEBUG";
                                IncludePath = " " + getPrint(temp, Keil_CProjectPath);
                                cmdpara = " " + getObj(temp, Keil_CProjectPath,objpath: objpathFromKeil);
                                makeLstPara = " EP";
                                makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara + IncludeDir + IncludePath + cmdpara + makeLstPara;

                            }
                            else
                            {
                                baseCmdstr = " \"" + compilecmdpath + "\\C51.exe" + " \"";
                                cmdfileStr = " \"" + temp + "\" ";
                                CmdPara = "OMF2";
                                IncludeDir = " " + incluInterruptVectorAddress + " ";
                                IncludePath = " " + compileCoufig.memorymodel + " ";
                                cmdpara = " " + getIncDir(compileCoufig.m_incluPath, Keil_CProjectPath) + " ";
                                makeLstPara = " BROWSE DEBUG OBJECTEXTEND OPTIMIZE(" + custom_Optimization_Level + ",SIZE) CODE NOCOND SYMBOLS LISTINCLUDE ";
                                makeLstCmdPara = " " + getPrint(temp, Keil_CProjectPath) + " ";
                                makeObjCmdPara = " " + getObj(temp, Keil_CProjectPath,objpath: objpathFromKeil) + " ";

                                makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara + IncludeDir + IncludePath + cmdpara + makeLstPara + makeLstCmdPara + makeObjCmdPara;
                            }
                            UseCompileCmd(Keil_CProjectPath, makeLstCmdPara);
                        }

                        #endregion c51
                    }
                    else
                    {
                        //arm编译器
                        if (fileinfo.Name.EndsWith(".s", StringComparison.OrdinalIgnoreCase))
                        {

                            //arm cLang
                            baseCmdstr = " " + compilecmdpath + "\\armasm.exe ";

                            // ARM assembler sources are those ending in .s, in any letter case.
                            // Here and for armcc below the executable path is not quoted, so
                            // UseCompileCmd takes everything up to the first whitespace as the
                            // program, and compilecmdpath must contain no spaces.
                            cmdfileStr = "--debug --xref --diag_suppress=9931 --cpu=Cortex-M0+ --apcs=interwork ";
                            CmdPara = " " + getObj(temp, Keil_CProjectPath,ct: compileCoufig.isARMProject,objpath: objpathFromKeil) + " ";

                            IncludeDir = " --predefine=\"__UVISION_VERSION SETA 536\" ";
                            // acmAcro is a comma list of NAME or NAME=VALUE entries, turned into
                            // assembler predefines: "A,B=3" gives --predefine="A SETA 1" and
                            // --predefine="B SETA 3". An entry that splits into more than two
                            // parts is skipped.
                            if (!string.IsNullOrEmpty(compileCoufig.acmAcro))
                            {
                                string acmAcroTemp = compileCoufig.acmAcro;
                                string[] acmAcroArray = acmAcroTemp.Split(new string[] { "," },
                                                StringSplitOptions.RemoveEmptyEntries);
                                if (acmAcroArray != null && acmAcroArray.Length > 0)
                                {
                                    foreach (string item in acmAcroArray)
                                    {
                                        string[] acmItem = item.Split(new string[] { "=" },
                                                StringSplitOptions.RemoveEmptyEntries);
                                        if (acmItem != null && acmItem.Length > 0)
                                        {
                                            if (acmItem.Length == 1)
                                                IncludeDir = IncludeDir + " --predefine=\"" + acmItem[0] + " SETA 1\" ";
                                            else if (acmItem.Length == 2)
                                                IncludeDir = IncludeDir + " --predefine=\"" + acmItem[0] + " SETA " + acmItem[1] + "\" ";
                                        }
                                    }

                                }
                            }

                            // The ARM assembler listing goes into listpathFromKeil, named after
                            // the part of the file name before its first dot, plus .lst.
                            IncludePath = " --list \"" + listpathFromKeil + fileinfo.Name.Remove(fileinfo.Name.IndexOf(".")) + ".lst\" ";

                            cmdpara = " ";

                            makeLstPara = " ";
                            makeObjCmdPara = " \"" + temp + "\"";

                            makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara + IncludeDir + IncludePath + cmdpara + makeLstPara + makeObjCmdPara;

                        }
                        else
                        {
                            // C sources use armcc.exe. Listings and generated assembly go to
                            // tLogPath, include folders become -I options, and the -D macros and
                            // the configured optimisation flag are added.
                            baseCmdstr = " " + compilecmdpath + "\\armcc.exe ";

                            cmdfileStr = " --c99 --list --split_sections --debug -c --asm --interleave";
                            CmdPara = " " + getObj(temp, Keil_CProjectPath, ct: compileCoufig.isARMProject, objpath: objpathFromKeil) + " ";

                            IncludeDir = " --asm_dir=\"" + tLogPath + "\" --list_dir=\"" + tLogPath + "\" --cpu=Cortex-M0+ --apcs=interwork  " + custom_Optimization_Level + " ";
                            IncludePath = " " + getIncDir(compileCoufig.m_incluPath, Keil_CProjectPath, compileCoufig.isARMProject) + " ";


                            cmdpara = " " + incluInterruptVectorAddress + "  -D__UVISION_VERSION=536 ";

                            makeLstPara = " ";
                            makeObjCmdPara = " \"" + temp + "\"";

                            makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara + IncludeDir + IncludePath + cmdpara + makeLstPara + makeObjCmdPara;

                        }
                        // The ARM tools' standard error is written to <objpath>\1.txt under
                        // Keil_CProjectPath. That file is the fallback result file below.
                        UseCompileCmd(Keil_CProjectPath, makeLstCmdPara, errFile: objpathFromKeil + "\\1.txt");

                    }


                    //编译后读lst文件提示信息
                    int errorsOfFile = 0;
                    int warningsOfFile = 0;

                    // The check reads <m_projPath>\List\<name>.lst, while the C51 tools print to
                    // ..\List relative to Keil_CProjectPath. The two are the same folder when the
                    // project file lies exactly one level below m_projPath.
                    string lstFilePath = m_projPath + "\\List\\" + fileWithoutSufix + ".lst";
                    if (fileinfo.Name.EndsWith(".A51", StringComparison.OrdinalIgnoreCase)
                        || fileinfo.Name.EndsWith(".s", StringComparison.OrdinalIgnoreCase)
                        )
                        operateLog(logPath, "\nassembling " + fileinfo.Name + "\r\n", TCE);
                    else
                        operateLog(logPath, "\ncompiling " + fileinfo.Name + "\r\n", TCE);
                    // A short pause after the tool exits, before its output files are read.
                    Thread.Sleep(10);
                    if (compileCoufig.isARMProject == COMPILETYPE.C51)
                    {
                        if (!CheckC51CompileResult(i, lstFilePath, out errorsOfFile, out warningsOfFile))
                            isValid = false;

                    }
                    else
                    {
                        FileInfo testExist = new FileInfo(lstFilePath);
                        // Length is read only when the file exists, because || stops early. A
                        // missing or empty ARM listing switches to 1.txt, which
                        // CheckARMCompileResult reads as free text because of its .txt extension.
                        // objDirPath + "1.txt" is the same file as the errFile above when
                        // objpathFromKeil ends with a backslash.
                        if (!File.Exists(lstFilePath) || testExist.Length <= 0)
                        {
                            lstFilePath = objDirPath + "1.txt";

                        }
                        if (!CheckARMCompileResult(i, lstFilePath, out errorsOfFile, out warningsOfFile))
                            isValid = false;

                    }
                    // The totals feed the final message. CountsOfWarning is a field, so it carries
                    // compile warnings over into the summary line LinkObjs writes.
                    countWarning = countWarning + warningsOfFile;
                    countErrors = countErrors + errorsOfFile;
                    CountsOfWarning += warningsOfFile;
                }
                catch (Exception ex)
                {
                    operateLog(logPath, "编译失败! \r\n", TCE);
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                    TCE.CompileState = false;
                    isValid = false;
                }


            }
            // An invalid file or a non-zero error total fails this step. With warnings only, a
            // success message with the counts is logged and the method returns true.
            if (!isValid || countErrors > 0)
            {
                operateLog(logPath, "编译失败!" + countErrors + "(Errors)," + countWarning + "(Warnings)\r\n", TCE);
                TCE.CompileState = false;
                return false;
            }
            else if (countWarning > 0)
            {
                operateLog(logPath, "编译成功！！" + countErrors + "(Errors)," + countWarning + "(Warnings)", TCE);
            }
            return true;
        }

        /// <summary> 
        /// 执行编译命令：不经过命令解释器，直接启动编译器，其余内容原样作为它的参数
        /// </summary>
        /// <param name="Keil_CProjectPath">命令执行目录</param>
        /// <param name="finaPara">命令内容：编译器路径（可带引号）和参数</param> 
        /// <param name="outFile">标准输出写入的文件（相对命令执行目录），空则丢弃</param>
        /// <param name="errFile">错误输出写入的文件（相对命令执行目录），空则作为返回值</param>
        /// <returns>没有写入文件的错误输出</returns>
        public string UseCompileCmd(string Keil_CProjectPath, string finaPara, string outFile = null, string errFile = null)
        {
            OutPutLog.LOGI(LogType.TXT_DEBUG_LOG, "[CompileFunc]:finaPara = " + finaPara);
            // The regex splits the command into program and arguments. The program is either
            // quoted text (group 1) or the first run of non-space characters (group 2), and group
            // 3 is everything after it. For ` "C:\T\C51.exe " "a.c" OMF2`, group 1 is
            // `C:\T\C51.exe ` (trimmed when used) and group 3 is ` "a.c" OMF2`.
            Match program = Regex.Match(finaPara, @"^\s*(?:""([^""]*)""|(\S+))(.*)$", RegexOptions.Singleline);//编译器和参数

            string outresult = "";
            try
            {
                ProcessStartInfo pi = new ProcessStartInfo((program.Groups[1].Value + program.Groups[2].Value).Trim(), program.Groups[3].Value);
                pi.WorkingDirectory = Keil_CProjectPath;
                pi.CreateNoWindow = true;
                pi.UseShellExecute = false;
                pi.RedirectStandardOutput = true;
                pi.RedirectStandardError = true;
                using (Process proc = Process.Start(pi))//执行命令
                {
                    //两个输出同时读，子进程不会写满一个管道而卡住
                    Thread readError = new Thread(() => outresult = saveOutput(proc.StandardError, Keil_CProjectPath, errFile));
                    // outresult is assigned on the reader thread. Join makes that assignment
                    // visible here before it is returned.
                    readError.Start();
                    saveOutput(proc.StandardOutput, Keil_CProjectPath, outFile);
                    readError.Join();
                    // Both streams are fully drained before this wait, which has no timeout,
                    // unlike the 20-second limit in compileAction.
                    proc.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as a missing executable go on to the caller. CompileFile catches
                // them per file, and LinkObjs per link stage.
                throw ex;
            }
            return outresult;
        }

        /// <summary>
        /// 读完程序的一个输出：给了文件就原样写入文件，返回空串；否则返回读到的内容
        /// </summary>
        private static string saveOutput(StreamReader output, string dir, string file)
        {
            if (string.IsNullOrEmpty(file)) return output.ReadToEnd();
            // The file is placed relative to the working folder dir, unless file is rooted, in
            // which case Path.Combine returns file unchanged. The bytes are copied from BaseStream
            // without decoding, so the file keeps the tool's own encoding, which GetFileType
            // guesses later.
            using (FileStream fs = File.Create(Path.Combine(dir, file)))
            {
                output.BaseStream.CopyTo(fs);
            }
            return "";
        }
        /// <summary>
        /// Links the objects made by CompileFile and turns the result into a hex file. It lists
        /// .obj files (C51) or .o files (ARM) in the object folder, makes their paths relative to
        /// Keil_CProjectPath and adds external libraries. It then runs LX51.exe and Ohx51.exe for
        /// C51, or armlink.exe and fromelf.exe for ARM. Last, it reads the linker output saved as
        /// &lt;hex name&gt;.txt in the object folder and fails on any error there. It relies on
        /// compilecmdpath from CompileFile and on the path fields from GetPathFromKeilFile.
        /// </summary>
        private bool LinkObjs(RemoteCompileCoufig compileCoufig) 
        {
            string b = "";

            //编译命令基础部分
            string baseCmdstr = " ";

            //编译文件全路径
            string cmdfileStr = "";

            //编译命令第一部分，编译生成obj
            string CmdPara = " OMF2 ";
            //编译命令第二部分
            string IncludeDir = " ";
            //编译命令第三部分
            string IncludePath = " ";
            //编译命令第四部分
            string cmdpara = " ";
            //编译命令第五部分
            string makeLstPara = " BROWSE DEBUG OBJECTEXTEND OPTIMIZE(8,SIZE) CODE NOCOND SYMBOLS LISTINCLUDE ";
            string makeLstCmdPara = "";
            string makeObjCmdPara = "";

            string sctfile = "";
            string outputobjFile = "";

            string cgenFilepath = "";
            #region 拼接编译命令
            // Keil_CProjectPath is set by CompileFuncNew. If it is empty or its folder is missing,
            // the link stops with a message.
            if (!string.IsNullOrEmpty(Keil_CProjectPath))
            {
                cgenFilepath = Keil_CProjectPath;

                if (System.IO.Directory.Exists(cgenFilepath))
                {

                    // cgenFilepath must end with a separator before it serves as the base Uri
                    // below. Otherwise MakeRelativeUri would treat the last folder as a file, and
                    // every relative path would start one level too high.
                    if (cgenFilepath.EndsWith("\\"))
                    {
                        outputobjFile = cgenFilepath + objpathFromKeil;
                    }
                    else { cgenFilepath += "\\"; outputobjFile = cgenFilepath + objpathFromKeil; }
                    if (!outputobjFile.EndsWith("\\")) outputobjFile = outputobjFile + "\\";
                    if (System.IO.Directory.Exists(outputobjFile))
                    {
                        string[] files = null;
                        // C51 objects end in .obj, ARM objects in .o.
                        if (compileCoufig.isARMProject == COMPILETYPE.C51) files = System.IO.Directory.GetFiles(outputobjFile, "*.obj");
                        else files = System.IO.Directory.GetFiles(outputobjFile, "*.o");
                        if (files.Length > 0)
                        {
                            // Each object path becomes relative to the project folder; for example
                            // D:\w\Project\Objects\main.obj becomes Objects\main.obj.
                            // UnescapeDataString restores characters such as spaces that the Uri
                            // escaped, and '/' is turned back into the Windows separator.
                            Uri uri1 = new Uri(cgenFilepath);
                            Uri uri2 = null;
                            Uri relativeUri = null;
                            //开始计算相对uri 计算哪一个 uri 与uri2 uri1保存一个固定值
                            for (int i = 0; i < files.Length; i++)
                            {
                                uri2 = new Uri(files[i]);
                                relativeUri = uri1.MakeRelativeUri(uri2);
                                files[i] = System.Uri.UnescapeDataString(relativeUri.ToString()).Replace('/', Path.DirectorySeparatorChar);
                            }
                            // External libraries come from m_externalLib, split on both the ASCII
                            // comma and the full-width comma '，'.
                            string[] otherobj = compileCoufig.m_externalLib.Split(new char[] { ',', '，' },
                                    StringSplitOptions.RemoveEmptyEntries);
                            // Bank placement is used only for C51 with useCB above zero. If
                            // keilMsglist is null in that case, b stays empty and the link fails
                            // below. Otherwise the objects are quoted and joined, with commas for
                            // C51 and spaces for ARM.
                            if (compileCoufig.isARMProject == COMPILETYPE.C51
                                && !string.IsNullOrEmpty(compileCoufig.useCB) && Convert.ToInt32(compileCoufig.useCB) > 0
                                )
                            {
                                if (null != keilMsglist)
                                {
                                    b = MainGetBankLinkParam(files);
                                    if (otherobj.Length > 0)
                                    {
                                        b = b + "," + MainGetBankLinkParam(otherobj);
                                    }
                                }

                            }
                            else
                            {
                                b = GetObjs(files, compileCoufig.isARMProject);
                                if (otherobj.Length > 0)
                                {
                                    if (compileCoufig.isARMProject == COMPILETYPE.C51)
                                        foreach (string string_obj in otherobj) b = b + ",\"" + string_obj + "\"";
                                    else
                                    {
                                        //如果是SingleChip,不使用outputfilepath.但添加外部使用obj
                                        foreach (string string_obj in otherobj)
                                        {
                                            b = b + " \"" + string_obj + "\" ";
                                        }
                                    }

                                }
                            }

                        }
                        // The empty-list check runs only when the object folder exists. If it does
                        // not, b stays empty and the link commands below are still built.
                        if (string.IsNullOrEmpty(b))
                        {
                            operateLog(logPath, "obj文件路径不存在，请检查工程是否生成！", TCE);
                            TCE.CompileState = false;
                            return false;
                        }
                    }

                }
                else
                {
                    operateLog(logPath, "cgen文件路径不存在，请检查工程是否生成！", TCE);
                    TCE.CompileState = false;
                    return false;
                }
            }
            else
            {
                operateLog(logPath, "文件路径不存在，请检查工程是否生成！", TCE);
                TCE.CompileState = false;
                return false;
            }

            #endregion 拼接编译命令




            //生成sct文件
            if (!string.IsNullOrEmpty(compileCoufig.toolset))
            {
                // The scatter file depends on the toolset string, not on isARMProject. If no
                // checked user file is configured, one is made in <m_projPath>\Output\ from the
                // ROM and RAM settings. A user file is referred to as ..\<sctfile>, relative to
                // Keil_CProjectPath.
                if (compileCoufig.toolset.Equals("ARM"))
                {
                    if (!compileCoufig.sctfilebChecked || string.IsNullOrEmpty(compileCoufig.sctfile))
                    {
                        if (!Directory.Exists(m_projPath + "\\Output\\"))
                        {
                            Directory.CreateDirectory(m_projPath + "\\Output\\");
                        }
                        CreateSctFile(compileCoufig, m_projPath + "\\Output\\" + RemoteCompileConst.SCTFILE);
                        // The generated file is written under m_projPath but given to the linker
                        // as objpathFromKeil plus its name, relative to Keil_CProjectPath. Both
                        // point at the same file only when those folders are the same.
                        sctfile = objpathFromKeil + RemoteCompileConst.SCTFILE;
                    }
                    else
                    {
                        sctfile = "..\\" + compileCoufig.sctfile;
                    }

                }
            }

            string BankAreaStr = "";
            if (compileCoufig.isARMProject == COMPILETYPE.C51)
            {
                // C51 linker options: BANKAREA(start, end) when banking is on, CLASSES(...) from
                // the memory layout, SEGMENTS(...) when configured, and H386 MERGE32K for the hex
                // converter when banking is on. An unused BANKAREA, SEGMENTS or merge option
                // becomes a single space.
                if (!string.IsNullOrEmpty(compileCoufig.useCB) && Convert.ToInt32(compileCoufig.useCB) > 0)
                {
                    BankAreaStr = "BANKAREA(" + compileCoufig.bankStartAddr + ", " + compileCoufig.bankEndAddr + ")";
                }
                else
                    BankAreaStr = " ";
                string MemoryLayoutStr = "";
                if (!string.IsNullOrEmpty(compileCoufig.memorylayout))
                    MemoryLayoutStr = "CLASSES(" + compileCoufig.memorylayout + ")";

                string Segmentsstr = "";
                if (compileCoufig.isARMProject == COMPILETYPE.C51)
                {
                    if (!string.IsNullOrEmpty(compileCoufig.segments))
                    {
                        Segmentsstr = "SEGMENTS(" + compileCoufig.segments + ")";
                    }
                    else
                        Segmentsstr = " ";
                }

                string mergeBankStr = "";
                if (compileCoufig.isARMProject == COMPILETYPE.C51)
                {
                    if (!string.IsNullOrEmpty(compileCoufig.useCB) && Convert.ToInt32(compileCoufig.useCB) > 0)
                    {
                        mergeBankStr = "H386  MERGE32K ";
                    }
                    else
                        mergeBankStr = " ";

                }

                // Any exception from either C51 tool, such as a missing executable thrown by
                // UseCompileCmd, fails the link.
                try
                {
                    operateLog(logPath, "\nLinking ... \n" + b + "\n", TCE);
                    // LX51.exe links the object list into <objpath><hex name>, writes a .map
                    // through PRINT, and is given REMOVEUNUSED. Its standard output is saved to
                    // <objpath>\<hex name>.txt, the file read at the end of this method.
                    baseCmdstr = " \"" + compilecmdpath + "\\LX51.exe \"";
                    cmdfileStr = " " + b;
                    CmdPara = " TO";
                    IncludeDir = " \"" + objpathFromKeil + hexnameFromKeil + "\"";
                    IncludePath = " " + BankAreaStr;
                    cmdpara = @" PRINT(""" + objpathFromKeil + hexnameFromKeil + ".map" + "\") REMOVEUNUSED ";
                    makeLstPara = " " + MemoryLayoutStr;
                    makeLstCmdPara = " " + Segmentsstr;

                    makeObjCmdPara = objpathFromKeil + "\\" + hexnameFromKeil + ".txt";

                    makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara + IncludeDir + IncludePath + cmdpara + makeLstPara + makeLstCmdPara;
                    string restr = UseCompileCmd(Keil_CProjectPath, makeLstCmdPara, outFile: makeObjCmdPara);
                    // Ohx51.exe then writes <hex name>.hex from the linked output. The C51 result
                    // is judged from the LX51 listing read at the end.
                    baseCmdstr = " \"" + compilecmdpath + "\\Ohx51.exe \"";
                    cmdfileStr = " "+"\"" + objpathFromKeil + hexnameFromKeil + "\"";
                    CmdPara = @" HEXFILE(""" + objpathFromKeil + "\\" + hexnameFromKeil + @".hex"")";
                    IncludeDir = " " + mergeBankStr;
                    //执行生成NEX命令
                    makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara + IncludeDir;

                    restr = UseCompileCmd(Keil_CProjectPath, makeLstCmdPara);


                    operateLog(logPath, "\ncreating hex file from \"" + objpathFromKeil + "\\" + hexnameFromKeil + ".hex\"\r\n", TCE);
                }
                catch (Exception ex)
                {
                    operateLog(logPath, "编译失败！！", TCE);
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[LinkObjs]");
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                    TCE.CompileState = false;
                    return false;
                }
            }
            else
            {
                try
                {
                    operateLog(logPath, "\nLinking ... \n" + b + "\n", TCE);
                    // armlink.exe gets the relative object paths, the scatter file and the lib
                    // folder beside the compiler folder (the parent of compilecmdpath, plus \lib).
                    // It writes the map and the .axf image, and its standard error goes to
                    // <objpath><hex name>.txt.
                    baseCmdstr = " \"" + compilecmdpath + "\\armlink.exe\" --cpu=Cortex-M0+ ";
                    cmdfileStr = " " + b;
                    CmdPara = "   --any_contingency --strict --summary_stderr --info summarysizes --map --xref --callgraph --symbols --info sizes --info totals --info unused --info veneers " + " --scatter=\"" + sctfile + "\"";

                    IncludeDir = " --libpath=\"" + Directory.GetParent(compilecmdpath) + "\\lib\"";
                    IncludePath = " --list \"" + objpathFromKeil + hexnameFromKeil + ".map\"";
                    cmdpara = " -o \"" + objpathFromKeil + hexnameFromKeil + ".axf\"";

                    makeLstPara = objpathFromKeil + hexnameFromKeil + @".txt";

                    makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara + IncludeDir + IncludePath + cmdpara;
                    string restr = UseCompileCmd(Keil_CProjectPath, makeLstCmdPara, errFile: makeLstPara);

                    // This reads the file the linker's error output was just written to.
                    // outputobjFile already ends with a backslash, so the extra one only doubles
                    // the separator.
                    string result = File.ReadAllText(outputobjFile + "\\" + hexnameFromKeil + ".txt");


                    // An empty result, or one containing "Program Size:", counts as a successful
                    // link, and fromelf.exe converts the .axf to .hex with --i32. Any error output
                    // from fromelf fails the build.
                    if (string.IsNullOrEmpty(result) || result.Contains("Program Size:"))
                    {
                        operateLog(logPath, result, TCE);
                        baseCmdstr = " \"" + compilecmdpath + "\\fromelf.exe\" --i32 ";
                        cmdfileStr = @" --output=""" + objpathFromKeil + hexnameFromKeil + @".hex""";
                        CmdPara = " \"" + objpathFromKeil + hexnameFromKeil + ".axf\"";
                        makeLstCmdPara = baseCmdstr + cmdfileStr + CmdPara;
                        result = UseCompileCmd(Keil_CProjectPath, makeLstCmdPara);
                        if (!string.IsNullOrEmpty(result))
                        {
                            operateLog(logPath, DateTime.Now.ToString() + ":" + result + "\r\n编译失败！！", TCE);
                            TCE.CompileState = false;
                            return false;
                        }
                        operateLog(logPath, "\ncreating hex file from \"" + outputobjFile + "\\" + hexnameFromKeil + ".hex\"\r\n", TCE);
                    }
                    else
                    {
                        try
                        {

                            // Otherwise the linker text is written back into the same <hex
                            // name>.txt, which the check below reads to count the errors.
                            string resFile = outputobjFile + "\\" + hexnameFromKeil + ".txt";
                            if (System.IO.File.Exists(resFile))
                                System.IO.File.Delete(resFile);
                            System.IO.FileStream stream = new System.IO.FileStream(resFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                            System.IO.StreamWriter file = new System.IO.StreamWriter(stream);
                            file.Write(result);
                            file.Close();
                            stream.Close();
                        }
                        catch (Exception ex)
                        {
                            OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[LinkObjs]");
                            OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    operateLog(logPath, "编译失败！！", TCE);
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[LinkObjs]");
                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                    TCE.CompileState = false;
                    return false;
                }
            }
            #region 读取编译文件

            // Reads the result for both tool chains. LX51 lines with " ERROR " or " WARNING " and
            // a colon count, and so do armlink lines starting with Error:, Fatal error: or
            // Warning:. The LX51 summary, or the armlink Finished: line, is replaced by one built
            // from CountsOfWarning and the errors counted so far.
            string linkLogPath = outputobjFile + hexnameFromKeil + ".txt";
            if (File.Exists(linkLogPath))
            {
                int errsnum = 0;
                int warningsnum = 0;
                try
                {


                    Encoding encoding = GetFileType(linkLogPath);

                    string[] logcontent = File.ReadAllLines(linkLogPath, encoding);
                    for (int p = 0; p < logcontent.Length; p++)
                    {

                        if (logcontent[p].Contains("LX51 LINKER/LOCATER")
                            || logcontent[p].Contains("8051")
                            || logcontent[p].Contains("ASSEMBLY COMPLETE")
                            ) continue;
                        string t = "";
                        if (logcontent[p].Contains("LX51 RUN COMPLETE.") || logcontent[p].StartsWith("Finished:"))
                        {
                            t = "RUN COMPLETE.  " + CountsOfWarning.ToString() + " WARNING(S),  " + errsnum + " ERROR(S)";

                        }
                        else if (logcontent[p].Contains("COPYRIGHT "))
                        {
                            t = " ";

                        }
                        else if (logcontent[p].Contains("INTEL "))
                        {
                            t = logcontent[p].Replace("INTEL ", "");

                        }
                        else
                        {

                            if ((logcontent[p].Contains(" ERROR ") && logcontent[p].Contains(":"))
                                || logcontent[p].StartsWith("Error:")
                                || logcontent[p].StartsWith("Fatal error:")
                                )
                            {
                                errsnum++;
                            }
                            else if ((logcontent[p].Contains(" WARNING ") && logcontent[p].Contains(":"))
                                || logcontent[p].StartsWith("Warning:")
                                )
                            {
                                warningsnum++;
                                // Link warnings are also added to CountsOfWarning. The field is
                                // only ever incremented in this class, so it keeps adding up over
                                // all builds run on the same instance.
                                CountsOfWarning++;
                            }
                            t = logcontent[p];

                        }


                        //写入消息
                        operateLog(logPath, t + "\r\n", TCE);
                    }
                    // Any counted error fails the build, after the whole file has been logged.
                    if (errsnum > 0)
                    {
                        operateLog(logPath, DateTime.Now.ToString() + ":编译失败！！", TCE);
                        TCE.CompileState = false;
                        return false;
                    }
                    operateLog(logPath, DateTime.Now.ToString() + ":编译完成！\n", TCE);
                }
                catch (Exception ex)
                {
                    operateLog(logPath, "compile Error!", TCE);
                    TCE.CompileState = false;
                    return false;
                }



            }
            else
            {
                // Without the result file the outcome is unknown. The completion message is still
                // logged, but the build is reported as failed.
                operateLog(logPath, DateTime.Now.ToString() + ":编译完成！\n", TCE);
                TCE.CompileState = false;
                return false;
            }

            #endregion 读取编译文件




            return true;
        }

        /// <summary>
        /// Writes a scatter description with one load region, LR_IROM1, at romStartAddr. Its
        /// execution region ER_IROM1 lists *.o (RESET, +First), *(InRoot$$Sections) and .ANY for
        /// +RO and +XO, and RW_IRAM1 at ramStartAddr takes .ANY (+RW +ZI). Returns false if
        /// building or writing the file throws.
        /// </summary>
        public bool CreateSctFile(RemoteCompileCoufig compileCoufig, string sctfile)
        {
            Boolean result = false;
            try
            {
                string contxt = "";
                //创建sct文件

                contxt = contxt + "\n";

                contxt = contxt + "LR_IROM1 " + compileCoufig.romStartAddr + " " + compileCoufig.romSize + "  {    ; load region size_region\n";

                contxt = contxt + "  ER_IROM1 " + compileCoufig.romStartAddr + " " + compileCoufig.romSize + "  {  ; load address = execution address\n";

                contxt = contxt + "   *.o (RESET, +First)\n";
                contxt = contxt + "   *(InRoot$$Sections)\n";
                contxt = contxt + "   .ANY (+RO)\n";
                contxt = contxt + "   .ANY (+XO)\n";
                contxt = contxt + "  }\n";

                // bNoinit adds UNINIT after the RAM start address on the RW_IRAM1 line.
                if (compileCoufig.bNoinit)
                {
                    contxt = contxt + "  RW_IRAM1 " + compileCoufig.ramStartAddr + " UNINIT " + compileCoufig.romSize + "  {  ; RW data\n";
                }
                else
                {
                    contxt = contxt + "  RW_IRAM1 " + compileCoufig.ramStartAddr + " " + compileCoufig.romSize + "  {  ; RW data\n";

                }

                contxt = contxt + "   .ANY (+RW +ZI)\n";
                contxt = contxt + "  }\n";
                contxt = contxt + "}\n";
                FileStream aFs = new FileStream(sctfile, FileMode.OpenOrCreate, FileAccess.Write);
                StreamWriter writer = new StreamWriter(aFs, Encoding.GetEncoding("GB2312"));
                // OpenOrCreate keeps an existing file, so SetLength(0) empties it first; otherwise
                // the tail of a longer old file would remain after the new text.
                aFs.SetLength(0);
                writer.Write(contxt);
                writer.Close();
                aFs.Close();

                result = true;

            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {

            }
            return result;
        }

        /// <summary>
        /// ref:".\document;"
        /// </summary>
        /// <param name="incluPath"></param>
        /// <returns></returns>
        private string getIncDir(string incluPath,string basePath, COMPILETYPE ct = COMPILETYPE.C51)
        {
            // Turns a semicolon list into include options: "inc;..\lib;" gives  -I"inc"
            // -I"..\lib"  for ARM and INCDIR("inc";"..\lib") for C51. Empty entries are dropped,
            // and a null or empty list gives an empty string.
            if (string.IsNullOrEmpty(incluPath))
                return "";
            string fullp = "";
            string[] incs = incluPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (null != incs)
            {
                int i = 0;
                if (ct == COMPILETYPE.ARM)
                {
                    for (; i < incs.Length; i++)
                    {
                        fullp = fullp + " -I\"" + incs[i] + "\" ";
                    }
                }
                else
                {
                    for (; i < incs.Length; i++)
                    {
                        fullp = fullp + "\"" + incs[i] + "\"";
                        if (i >= 0 && i < incs.Length - 1)
                            fullp += ";";
                    }
                    fullp = "INCDIR(" + fullp + ")";
                }

            }
            return fullp;


        }



        /// <summary>
        /// 检查编译是否通过，包括编译参数
        /// </summary>
        /// <param name="j">执行第几步的编译</param>
        /// <param name="lstpath">编译输出的lst文件</param>
        /// <param name="errsnum">出错数</param>
        /// <param name="warningsnum">警告数</param>
        /// <returns></returns>
        private bool CheckC51CompileResult(int j, string lstpath, out int errsnum, out int warningsnum)
        {
            // Reads a C51 or A51 listing, logs each warning or error line with the line after it,
            // and counts them. The result starts as false and becomes true only when a COMPILATION
            // COMPLETE or ASSEMBLY COMPLETE summary reports zero errors, so a listing without a
            // summary counts as a failure. Read errors are logged and also return false.
            bool isValid = false;
            errsnum = 0;
            warningsnum = 0;
            try
            {
                Encoding encoding = GetFileType(lstpath);


                string[] logconntent = File.ReadAllLines(lstpath, encoding);

                for (int i = 0; i < logconntent.Length; i++)
                {
                    bool skipLine = true;
                    if ((logconntent[i].Contains("WARNING") || logconntent[i].Contains("ERROR") && !logconntent[i].Contains("ERROR(S)"))
                        && logconntent[i].StartsWith("***"))
                    {
                        skipLine = logconntent[i].Contains("LX51") || logconntent[i].Contains("C51") || logconntent[i].Contains("ASSEMBLY COMPLETE");
                    }

                    if (!skipLine)
                    {
                        if (logconntent[i].Contains("WARNING"))
                        {
                            warningsnum++;
                        }
                        else if (logconntent[i].Contains("ERROR") && !logconntent[i].Contains("ERROR(S)")
                            && logconntent[i].StartsWith("***")
                            && logconntent[i].Contains("LINE")
                            && logconntent[i].Contains("IN"))
                        {
                            errsnum++;
                        }

                        for (int m = i; m < i + 2; m++)
                        {
                            if (m < logconntent.Length)
                            {
                                // The following line is not logged when it is a message line
                                // itself, because the loop logs it on its own turn.
                                if (m == i + 1
                                    && (logconntent[m].Contains("WARNING") || logconntent[m].Contains("ERROR") && !logconntent[m].Contains("ERROR(S)"))
                                    && logconntent[m].StartsWith("***")
                                    && !(logconntent[m].Contains("LX51") || logconntent[m].Contains("C51") || logconntent[m].Contains("ASSEMBLY COMPLETE"))
                                    )
                                {
                                    break;
                                }
                                operateLog(logPath, logconntent[m] + "\r\n", TCE);

                            }
                        }
                    }

                    if (logconntent[i].Contains("ERROR")
                        && (logconntent[i].Contains("COMPILATION COMPLETE") || logconntent[i].Contains("ASSEMBLY COMPLETE")))
                    {
                        string logcont = logconntent[i];
                        string[] stringSeparators = new string[] { ",", "ERROR(S)" };
                        string[] result = logcont.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                        // result[1] is the text after the first comma with "ERROR(S)" removed, for
                        // example "  0 " from "...  1 WARNING(S),  0 ERROR(S)". A later summary
                        // line overrides an earlier one.
                        if (Convert.ToInt32(result[1]) > 0)
                        {
                            isValid = false;
                        }
                        else
                        {
                            isValid = true;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                operateLog(logPath, "编译失败! \r\n", TCE);
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                TCE.CompileState = false;
            }
            return isValid;
        }


        /// <summary>
        /// 检查编译是否通过，包括编译参数
        /// </summary>
        /// <param name="j">执行第几步的编译</param>
        /// <param name="lstpath">编译输出的lst文件</param>
        /// <param name="errsnum">出错数</param>
        /// <param name="warningsnum">警告数</param>
        /// <returns></returns>
        private bool CheckARMCompileResult(int j, string lstpath, out int errsnum, out int warningsnum)
        {
            // Counts ARM tool messages in one of two formats, chosen by file extension. A .txt
            // file holds captured error output and is scanned for WARNING and ERROR words with
            // their counts. Any other file is a listing whose message lines start with "W ", "E "
            // or "C ", the last two counting as errors. Returns true only when no errors were
            // counted.
            bool isValid = false;
            errsnum = 0;
            warningsnum = 0;
            try
            {
                Encoding encoding = GetFileType(lstpath);


                string[] logconntent = File.ReadAllLines(lstpath, encoding);
                string lstExtension = Path.GetExtension(lstpath);
                if (lstExtension.Equals(".txt"))
                {
                    int waringNumber = -1;
                    int errorsNumber = -1;
                    StringBuilder outmsg = new StringBuilder();
                    for (int i = 0; i < logconntent.Length; i++)
                    {
                        // A fixed culture makes the upper-casing the same whatever the server's
                        // culture is.
                        string itemstr = logconntent[i].ToUpper(new System.Globalization.CultureInfo("es-ES", false));
                        if (itemstr.Contains("WARNING") || itemstr.Contains("WARNINGS")
                            || itemstr.Contains("ERRORS") || itemstr.Contains("ERROR"))
                        {
                            string[] array = itemstr.Split(new char[] { ' ' });
                            for (int z = 0; z < array.Length; z++)
                            {
                                // For each WARNING(S) or ERROR(S) token, the token before it is
                                // taken as the count, so "MAIN.C: 2 WARNINGS, 0 ERRORS" sets 2
                                // warnings and 0 errors. If that token is not a number, the line
                                // itself counts as one. Later lines overwrite these values instead
                                // of adding to them.
                                if ((array[z].Contains("WARNING") || array[z].Contains("WARNINGS")) && z >= 0)
                                {
                                    if (z - 1 > -1)
                                    {
                                        //前一项不是数目时，这一行本身就是一条警告
                                        if (!int.TryParse(array[z - 1], out waringNumber)) waringNumber = 1;
                                    }
                                    else
                                        waringNumber = 1;
                                }
                                else if ((array[z].Contains("ERRORS") || array[z].Contains("ERROR")) && z >= 0)
                                {
                                    if (z - 1 > -1)
                                    {
                                        if (!int.TryParse(array[z - 1], out errorsNumber)) errorsNumber = 1;
                                    }
                                    else
                                        errorsNumber = 1;
                                }
                            }
                        }

                        // Once either count has been set, this line and every later line are
                        // collected for the log.
                        if (waringNumber != -1 || errorsNumber != -1)
                        {
                            outmsg.AppendLine(logconntent[i]);
                        }

                    }
                    // A count of -1 means the word never appeared. When both counts are set, the
                    // collected text is logged once for each.
                    if (waringNumber != -1)
                    {
                        warningsnum += waringNumber;
                        operateLog(logPath, outmsg.ToString() + "\r\n", TCE);
                    }
                    if (errorsNumber != -1)
                    {
                        errsnum += errorsNumber;
                        operateLog(logPath, outmsg.ToString() + "\r\n", TCE);
                    }

                }

                else
                {
                    for (int i = 0; i < logconntent.Length; i++)
                    {
                        // Listing format: lines starting with "W " are warnings, lines starting
                        // with "E " or "C " are errors, and each such line is copied into the
                        // build log.
                        if (logconntent[i].StartsWith("W ") || logconntent[i].StartsWith("E ") || logconntent[i].StartsWith("C "))
                        {
                            if (logconntent[i].StartsWith("W "))
                            {
                                warningsnum++;
                            }
                            else if (logconntent[i].StartsWith("E ") || logconntent[i].StartsWith("C "))
                            {
                                errsnum++;
                            }
                            //写入消息
                            operateLog(logPath, logconntent[i] + "\r\n", TCE);
                        }
                    }
                }


                if (errsnum > 0) isValid = false;
                else isValid = true;
            }
            catch (Exception ex)
            {
                operateLog(logPath, "编译失败! \r\n", TCE);
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[CompileFunc]");
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                TCE.CompileState = false;
            }
            return isValid;
        }

        /// <summary>
        /// Runs compile.bat from the server's base folder with the given argument string, waits up
        /// to 20 seconds, then closes proc. Returns true whenever the start succeeds, and rethrows
        /// start failures. The compile result is read afterwards from the listing file, not here.
        /// </summary>
        public bool compileAction(ProcessStartInfo pi, Process proc, string parameter)
        {
            pi.Arguments = parameter;
            pi.FileName = AppDomain.CurrentDomain.BaseDirectory;
            if (pi.FileName.EndsWith("\\"))
                pi.FileName = AppDomain.CurrentDomain.BaseDirectory + "compile.bat";
            else pi.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\" + "compile.bat";
            proc.StartInfo = pi;
            try
            {
                proc.Start();
                proc.WaitForExit(20000);
                Thread.Sleep(10);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!(null == proc)) proc.Close();

            }
            return true;
        }
        /// <summary>
        /// 将s写入log文件
        /// </summary>
        /// <param name="logPath">编译日志</param>
        /// <param name="s">写入日志的内容</param>
        /// <param name="TCE">客户端实体</param>
        public void operateLog(string logPath, string s, ObjServer.server.ClientEntity TCE)
        {
            // Appends s to logPath and creates the file on first use. File.AppendAllText without
            // an encoding writes UTF-8.
            File.AppendAllText(logPath, s);
        }
        /// <summary>
        /// 删除编译的临时文件
        /// </summary>
        /// <param name="lstPath"></param>
        /// <param name="objPath"></param>
        /// <returns></returns>
        private bool deleteCompileTempFile(string lstPath, string objPath)
        {
            // Takes the text between the first '(' and the last ')' of option strings such as
            // PRINT(..\List\a.lst) or OBJECT(..\Output\a.obj) and deletes those files if they
            // exist. Relative paths are resolved against the process's current folder. Any failure
            // is logged and returns false.
            string lstpath = "";
            string objpath = "";

            try
            {
                lstpath = lstPath.Substring(lstPath.IndexOf("(") + 1, lstPath.LastIndexOf(")") - lstPath.IndexOf("(") - 1);
                objpath = objPath.Substring(objPath.IndexOf("(") + 1, objPath.LastIndexOf(")") - objPath.IndexOf("(") - 1);
            }
            catch (Exception ex)
            {
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                return false;
            }

            try
            {
                if (File.Exists(lstpath)) File.Delete(lstpath);
            }
            catch (Exception ex)
            {
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                return false;
            }

            try
            {
                if (File.Exists(objpath)) File.Delete(objpath);
            }
            catch (Exception ex)
            {
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the project file as GB2312 and takes the first &lt;Device&gt;,
        /// &lt;ListingPath&gt;, &lt;OutputDirectory&gt; and &lt;OutputName&gt; values, so with
        /// several targets only the first counts. A missing tag leaves its output empty. It then
        /// creates the object and listing folders beside the project file. Returns true once the
        /// file was read, and false for a null, empty or missing path or a read failure.
        /// </summary>
        public static bool GetPathFromKeilFile(string keilfile, out string listpath, out string objpath, out string hexpath, out string icname)
        {
            bool res = false;


            int index = 0;
            int nextindex = 0;

            listpath = "";
            objpath = "";
            hexpath = "";
            icname = "";
            string filecontent = "";
            string objpathvalue = "";
            try
            {

                if (!string.IsNullOrEmpty(keilfile))
                {

                    FileStream aFs = null;
                    StreamReader reader = null;
                    if (File.Exists(keilfile))
                    {


                        using (aFs = new FileStream(keilfile, FileMode.Open, FileAccess.Read))
                        {
                            using (reader = new StreamReader(aFs, Encoding.GetEncoding("GB2312")))
                            {
                                filecontent = reader.ReadToEnd();
                                reader.Dispose();
                                aFs.Dispose();
                                index = filecontent.IndexOf("<Device>");
                                nextindex = filecontent.IndexOf("</Device>");
                                if (index > -1 && nextindex > -1)
                                {
                                    icname = filecontent.Substring(index + "<Device>".Length, nextindex - (index + "<Device>".Length));

                                }
                                index = filecontent.IndexOf("<ListingPath>");
                                nextindex = filecontent.IndexOf("</ListingPath>");
                                if (index > 0 && nextindex > 0)
                                {
                                    listpath = filecontent.Substring(index + "<ListingPath>".Length, nextindex - (index + "<ListingPath>".Length));
                                }
                                index = filecontent.IndexOf("<OutputDirectory>");
                                nextindex = filecontent.IndexOf("</OutputDirectory>");
                                if (index > -1 && nextindex > -1)
                                {
                                    objpathvalue = filecontent.Substring(index + "<OutputDirectory>".Length, nextindex - (index + "<OutputDirectory>".Length));
                                    objpath = objpathvalue;

                                }
                                index = filecontent.IndexOf("<OutputName>");
                                nextindex = filecontent.IndexOf("</OutputName>");
                                if (index > -1 && nextindex > -1)
                                {
                                    hexpath = filecontent.Substring(index + "<OutputName>".Length, nextindex - (index + "<OutputName>".Length));
                                }

                                res = true;
                            }
                        }
                        string pathvalue = Path.GetDirectoryName(keilfile);
                        if (Directory.Exists(pathvalue))
                        {
                            // objpath is added after a backslash. An empty objpath makes pathvalue
                            // the project folder itself, which already exists.
                            pathvalue = pathvalue + "\\" + objpath;
                            if (!Directory.Exists(pathvalue))
                            {
                                try
                                {
                                    Directory.CreateDirectory(pathvalue);
                                }
                                catch (Exception ex)
                                {
                                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                                }
                            }
                            pathvalue = Path.GetDirectoryName(keilfile) + "\\" + listpath;
                            if (!Directory.Exists(pathvalue))
                            {
                                try
                                {
                                    Directory.CreateDirectory(pathvalue);
                                }
                                catch (Exception ex)
                                {
                                    OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[GetPathFromKeilFile]");
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
            }
            finally
            {

            }
            return res;
        }
        /// <summary>
        /// Builds the C51 listing option relative to the tools' working folder: "src\main.c" gives
        /// PRINT("..\List\main.lst"). An empty path, or one without any dot, gives an empty string.
        /// </summary>
        private string getPrint(string filePath, string basePath)
        {
            string b = "";

            string slash = ".";
            string prefix = "..\\List\\";
            string extension = ".lst";
            string print = "PRINT(";

            if (string.IsNullOrEmpty(filePath) || !filePath.Contains(slash))
                return "";


            b = Path.GetFileNameWithoutExtension(filePath) + extension;
            b = print + "\"" + prefix + b + "\")";


            return b;
        }
        /// <summary>
        /// Builds the object-output option: OBJECT("&lt;prefix&gt;&lt;name&gt;.obj") for C51 and
        /// -o"&lt;prefix&gt;&lt;name&gt;.o" for ARM. The prefix is objpath when given, otherwise
        /// ..\Output\, and it is joined directly to the name. So objpath ".\Objects\" and
        /// "src\main.c" give -o".\Objects\main.o" for ARM.
        /// </summary>
        private string getObj(string filePath, string basePath, COMPILETYPE ct = COMPILETYPE.C51, string objpath="")
        {
            string b = "";
            string slash = ".";
            string prefix = "..\\Output\\";
            if (!string.IsNullOrEmpty(objpath)) prefix = objpath;
            string extension = ".obj";
            string obj = "OBJECT(";

            if (ct == COMPILETYPE.ARM)
            {
                extension = ".o";
                obj = "-o";
            }


            if (string.IsNullOrEmpty(filePath) || !filePath.Contains(slash))
                return "";


            b = Path.GetFileNameWithoutExtension(filePath) + extension;
            if (ct == COMPILETYPE.ARM)
                b = obj + "\"" + prefix + b + "\"";
            else
                b = obj + "\"" + prefix + b + "\")";

            return b;
        }

        /// <summary>
        /// Returns the first file in &lt;path&gt;\Project\ whose name ends with .uvproj
        /// (case-sensitive), or an empty string. A missing Project folder makes GetFiles throw,
        /// which the caller's catch handles.
        /// </summary>
        private String GetKeilfilePath(String path)
        {
            string str = "";
            if (!string.IsNullOrEmpty(path))
            {
                if (!string.IsNullOrEmpty(path))
                {
                    string[] strs = System.IO.Directory.GetFiles(path + "\\Project\\");
                    if (strs.Length > 0)
                    {
                        for (int i = 0; i < strs.Length; i++)
                        {
                            if (strs[i].EndsWith(".uvproj"))
                            {
                                if (System.IO.File.Exists(strs[i]))
                                {
                                    return strs[i];

                                }
                            }
                        }
                    }
                }

            }

            return str;
        }

        /// <summary>
        /// 递归查找文件
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private String FindFile(String filename, String path)
        {
            // Depth-first search for filename starting at path. It checks each folder before its
            // subfolders and returns the first full path found, or null.
            if (System.IO.Directory.Exists(path))
            {
                if (System.IO.File.Exists(path + filename))
                    return path + filename;
                string[] direStrings = System.IO.Directory.GetDirectories(path);
                foreach (string item in direStrings)
                {
                    string temp = FindFile(filename, item);
                    if (null != temp)
                        return temp;
                }
            }
            return null;
        }

        /// <summary>
        /// 转为十六进制字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ToHex(uint value)
        {
            // Upper-case hex without padding: 255 gives "0xFF", 0 gives "0x0".
            return string.Format("0x{0:X}", value);
        }

        /// <summary>
        /// 读取文件时候自动识别字符编码
        /// </summary>
        /// <param name="FILE_NAME"></param>
        /// <returns></returns>
        public static System.Text.Encoding GetFileType(string FILE_NAME)
        {
            // Opens the file only to guess its encoding; callers then read it again with that
            // encoding.
            FileStream fs = new FileStream(FILE_NAME, FileMode.Open, FileAccess.Read);

            System.Text.Encoding r = GetTextType(fs);
            fs.Close();
            return r;
        }

        public static System.Text.Encoding GetTextType(FileStream fs)
        {
            // Reads the whole stream and returns UTF-8 when the bytes are valid UTF-8 or start
            // with the UTF-8 pattern. It returns big-endian or little-endian UTF-16 when they
            // start with the matching fixed patterns, and Encoding.Default otherwise. Plain ASCII
            // and empty files pass the UTF-8 test. Some one- or two-byte files can make the index
            // checks throw, and IsUTF8Bytes throws when the data ends inside a character.
            byte[] Unicode = new byte[] { 0xFF, 0xFE, 0x41 };
            byte[] UnicodeBIG = new byte[] { 0xFE, 0xFF, 0x00 };
            byte[] UTF8 = new byte[] { 0xEF, 0xBB, 0xBF }; //带BOM
            System.Text.Encoding reVal = System.Text.Encoding.Default;

            BinaryReader r = new BinaryReader(fs, System.Text.Encoding.Default);
            int i;
            // The length goes through int.TryParse, so a file longer than int.MaxValue gives 0 and
            // an empty byte array, which counts as UTF-8.
            int.TryParse(fs.Length.ToString(), out i);
            byte[] ss = r.ReadBytes(i);
            if (IsUTF8Bytes(ss) || (ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
            {
                reVal = System.Text.Encoding.UTF8;
            }
            else if (ss[0] == 0xFE && ss[1] == 0xFF && ss[2] == 0x00)
            {
                reVal = System.Text.Encoding.BigEndianUnicode;
            }
            else if (ss[0] == 0xFF && ss[1] == 0xFE && ss[2] == 0x41)
            {
                reVal = System.Text.Encoding.Unicode;
            }
            r.Close();
            return reVal;
        }

        private static bool IsUTF8Bytes(byte[] data)
        {
            // charByteCounter counts the bytes the current character still needs. For lead byte
            // 0xE4 (1110 0100) the shifts find two more leading ones, so the counter becomes 3 and
            // the next two bytes must each match 10xxxxxx. A continuation byte in lead position
            // (counter stays 1), or more than six leading ones, rejects the data, and ending
            // partway through a character throws.
            int charByteCounter = 1;
            //计算当前正分析的字符应还有的字节数
            byte curByte;
            //当前分析的字节.
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        //判断当前
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X　
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            if (charByteCounter > 1)
            {
                throw new Exception("非预期的byte格式");
            }
            return true;
        }

        #region 查找指定当前目录的后缀名的文件
        /// <summary>
        /// 查找指定当前目录的后缀名的文件
        /// </summary>
        /// <param name="dir">文件目录</param>
        /// <param name="suffixName">后缀名{如:.cgen};{如：cgen}</param>
        private FileInfo findFileToSuffixName(string dir, string suffixName, bool findSubdirectory = true)
        {
            String[] strs;
            try
            {
                // Compares the exact, case-sensitive text after the last dot of each path with
                // suffixName, so "cgen" matches x.cgen but ".cgen" matches nothing. Files in dir
                // are checked before any subfolder, and subfolders are searched depth-first in
                // GetDirectories order. Errors are logged and give null; inside a subfolder, the
                // search then goes on with the next sibling.
                strs = System.IO.Directory.GetFiles(dir);
                foreach (string item in strs)
                {
                    string itemSuffix = item.Substring(item.LastIndexOf(".") + 1);
                    if (suffixName.Equals(itemSuffix))
                    {
                        return new FileInfo(item);
                    }
                }

                if (findSubdirectory)
                {
                    //搜索子目录
                    String[] subdir = System.IO.Directory.GetDirectories(dir);
                    FileInfo result = null;
                    for (int d = 0; d < subdir.Length; d++)
                    {
                        result = findFileToSuffixName(subdir[d], suffixName, findSubdirectory);
                        if (null != result) return result;
                    }
                }

            }
            catch (Exception ex)
            {
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, "[findFileToSuffixName]");
                OutPutLog.LOGE(LogType.TXT_DEBUG_LOG, ex);
            }
            return null;
        }
        #endregion 查找指定当前目录的后缀名的文件

        /// <summary>
        /// 格式化objs，将$,23,%,$转为"$","23","%","$"
        /// </summary>
        /// <param name="objfiles"></param>
        /// <returns></returns>
        private string GetObjs(string[] objfiles,COMPILETYPE ct=COMPILETYPE.C51)
        {
            string b = "";
            try
            {
                // Quotes each path. C51 gets  "a", "b" (joined by commas, with a leading space),
                // and ARM gets  "a" "b". A null or empty array gives an empty string.
                if (objfiles != null && objfiles.Length > 0)
                {
                    for (int i = 0; i < objfiles.Length; i++)
                    {
                        if (ct == COMPILETYPE.C51)
                        {
                            if (i != 0)
                                b = b + ", \"" + objfiles[i] + "\"";
                            else
                                b = b + " \"" + objfiles[i] + "\"";
                        }
                        else
                        {
                            b = b + " \"" + objfiles[i] + "\"";
                        }

                    }
                }
                return b;
            }
            catch (Exception)
            {

                return b;
            }
        }


        /// <summary>
        /// Entry point used by both pipelines for a banked link; it hands the work to
        /// SCGetBankLinkParam.
        /// </summary>
        public string MainGetBankLinkParam(string[] objs)
        {
            return SCGetBankLinkParam(objs);
        }

        /// <summary>
        /// 读取C51 strings
        /// 返回组装好的可用的连接命令行字符串
        /// </summary>
        /// <param name="objs"></param>
        /// <returns></returns>
        public string SCGetBankLinkParam(string[] objs)
        {
            // For each object it looks for group files with the same base name. In a group without
            // its own bank, the file's bank decides, with empty or <default> meaning COMMON.
            // Otherwise the group's bank decides, with <default> meaning COMMON. Example: main.obj
            // in a group with bank BANK0 and isr.obj in an unbanked group give BANK0
            // {"main.obj"},COMMON {"isr.obj"}. Objects with no matching file are left out.
            string bankreturnstr = "";
            try
            {

                if (objs != null && objs.Length > 0)
                {
                    for (int i = 0; i < objs.Length; i++)
                    {
                        string temp = objs[i];

                        bool isfind = false;

                        string tempfilename = Path.GetFileNameWithoutExtension(temp);
                        // A comma is added after each match unless the object is the last one in
                        // objs.
                        foreach (KeilMsg keilMsg in keilMsglist)
                        {
                            if (string.IsNullOrEmpty(keilMsg.bank))
                            {
                                foreach (KeilFileMsg keilFileMsg in keilMsg.sourcefilelist)
                                {
                                    string filename = Path.GetFileNameWithoutExtension(keilFileMsg.FileName);

                                    if (tempfilename.Equals(filename))
                                    {
                                        temp = "\"" + temp + "\"";
                                        if (string.IsNullOrEmpty(keilFileMsg.bank) || keilFileMsg.bank.Equals("<default>"))
                                            bankreturnstr = bankreturnstr + "COMMON {" + temp + "}";
                                        else
                                            bankreturnstr = bankreturnstr + keilFileMsg.bank + " {" + temp + "}";
                                        isfind = true;
                                        //分组 使用obj文件
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (KeilFileMsg keilFileMsg in keilMsg.sourcefilelist)
                                {
                                    string filename = Path.GetFileNameWithoutExtension(keilFileMsg.FileName);

                                    if (tempfilename.Equals(filename))
                                    {
                                        temp = "\"" + temp + "\"";
                                        if (keilMsg.bank.Equals("<default>"))
                                            bankreturnstr = bankreturnstr + "COMMON {" + temp + "}";
                                        else
                                            bankreturnstr = bankreturnstr + keilMsg.bank + " {" + temp + "}";
                                        isfind = true;
                                        //分组 使用obj文件
                                        break;
                                    }
                                }
                            }

                            if (isfind)
                            {
                                if (!(i == objs.Length - 1))
                                {
                                    bankreturnstr = bankreturnstr + ",";
                                }
                            }

                            isfind = false;
                        }
                    }

                }
                return bankreturnstr;
            }
            catch (Exception)
            {
                return bankreturnstr;
            }




        }

        /// <summary>
        /// 读取工程文件属性和组属性
        /// </summary>
        /// <param name="text">工程文件信息</param>
        /// <param name="list">工程组和工程文件信息</param>
        private void UpdateKeilMsglistBankProperty(string text, List<KeilMsg> list)
        {
            // For each group it finds the group's <GroupName> entry, cuts the text up to the next
            // </Group>, and maps <BankNo> inside <GroupOption> to a bank name with BankNoToBANK.
            // For each file it finds its <FileName> entry up to the next </File>. It sets
            // bHybridCompilation when <GenerateAssemblyFile> and <AssembleAssemblyFile> are both
            // "1". Lookups use the first occurrence in the whole text, so two files with the same
            // name both get the first one's options.
            if (null != list && !string.IsNullOrEmpty(text))
            {
                string endstr = "";
                string startstr = "";
                string value = "";


                int startIndex = -1;
                int endIndex = -1;

                int numStart = -1;
                int numEnd = -1;

                foreach (KeilMsg item in list)
                {
                    startstr = "<GroupName>" + item.GroupName + "</GroupName>";
                    endstr = "</Group>";

                    startIndex = text.IndexOf(startstr);
                    if (startIndex > -1)
                    {
                        endIndex = text.IndexOf(endstr, startIndex);
                        if (endIndex > -1)
                        {
                            value = text.Substring(startIndex + startstr.Length, endIndex - startIndex - startstr.Length);
                            if (!string.IsNullOrEmpty(value))
                            {
                                numStart = value.IndexOf("<GroupOption>");
                                if (numStart > -1)
                                {
                                    numEnd = value.IndexOf("</GroupOption>");
                                    if (numEnd > -1)
                                    {

                                        startIndex = value.IndexOf("<BankNo>");
                                        // BankNo counts only when it lies before </GroupOption>;
                                        // an empty value is ignored.
                                        if (startIndex > -1 && startIndex < numEnd)
                                        {
                                            endIndex = value.IndexOf("</BankNo>");
                                            if (endIndex > -1 && endIndex < numEnd && endIndex - startIndex - "<BankNo>".Length > 0)
                                            {
                                                item.bank = BankNoToBANK(value.Substring(startIndex + "<BankNo>".Length, endIndex - startIndex - "<BankNo>".Length));

                                            }
                                        }
                                    }
                                }
                            }


                        }
                    }

                    foreach (KeilFileMsg fileitem in item.sourcefilelist)
                    {
                        startstr = "<FileName>" + fileitem.FileName + "</FileName>";
                        endstr = "</File>";

                        startIndex = text.IndexOf(startstr);
                        if (startIndex > -1)
                        {
                            endIndex = text.IndexOf(endstr, startIndex);
                            if (endIndex > -1)
                            {
                                value = text.Substring(startIndex + startstr.Length, endIndex - startIndex - startstr.Length);
                                if (!string.IsNullOrEmpty(value))
                                {
                                    numStart = value.IndexOf("<FileOption>");
                                    if (numStart > -1)
                                    {
                                        numEnd = value.IndexOf("</FileOption>");
                                        if (numEnd > -1)
                                        {
                                            string GenerateAssemblyFile = "";
                                            string AssembleAssemblyFile = "";
                                            int generateStart = value.IndexOf("<GenerateAssemblyFile>");
                                            int assembleStart = value.IndexOf("<AssembleAssemblyFile>");
                                            // Both tags must be found inside the block and close
                                            // at or before </FileOption>. Otherwise the values
                                            // stay empty and hybrid compilation stays off.
                                            if (generateStart > 1 && assembleStart > 1)
                                            {
                                                endIndex = value.IndexOf("</GenerateAssemblyFile>");
                                                if (endIndex > -1 && endIndex <= numEnd && endIndex - generateStart - "<GenerateAssemblyFile>".Length > 0)
                                                {
                                                    GenerateAssemblyFile = value.Substring(generateStart + "<GenerateAssemblyFile>".Length, endIndex - generateStart - "<GenerateAssemblyFile>".Length);
                                                }
                                                endIndex = value.IndexOf("</AssembleAssemblyFile>");
                                                if (endIndex > -1 && endIndex <= numEnd && endIndex - assembleStart - "<AssembleAssemblyFile>".Length > 0)
                                                {
                                                    AssembleAssemblyFile = value.Substring(assembleStart + "<AssembleAssemblyFile>".Length, endIndex - assembleStart - "<AssembleAssemblyFile>".Length);
                                                }
                                            }
                                            if ("1".Equals(GenerateAssemblyFile) && "1".Equals(AssembleAssemblyFile))
                                                fileitem.bHybridCompilation = true;

                                        }
                                    }
                                }


                            }
                        }
                    }

                }


            }


        }

        /// <summary>
        /// Maps the project's bank number to a linker bank name: for example "3" gives BANK2, and
        /// an empty value gives &lt;default&gt;. A non-numeric value makes Convert.ToInt32 throw.
        /// </summary>
        private string BankNoToBANK(string bankno)
        {
            string r = "<default>";
            if (!string.IsNullOrEmpty(bankno))
            {
                //0表示COMMON区0号Bank，1表示BANK0，2表示BANK1...

                int bn = Convert.ToInt32(bankno);
                if (bn == 0)
                {
                    r = "COMMON";
                }
                else
                {
                    r = "BANK" + (bn - 1).ToString();
                }
            }
            return r;
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Compilecfg parseConfig(string filePath)
        {
            // Reads compilecfg.txt as Key=Value lines, matching keys case-sensitively; unknown
            // keys and lines without '=' are ignored. Only temp[1] is used, so anything after a
            // second '=' is lost. A known key without '=', or an unreadable file, makes the method
            // return null.
            Compilecfg t_Compilecfg = new Compilecfg();
            try
            {
                string[] strs = System.IO.File.ReadAllLines(filePath);
                for (int i = 0; i < strs.Length; i++)
                {
                    string[] temp = strs[i].Split(new char[] { '=' });
                    switch (temp[0])
                    {

                        case "ToolSet":
                            // ToolSet also picks the compiler folder: ARM uses
                            // Config.ArmCompileCMDPath, and any other value uses
                            // Config.C51CompileCMDPath. CompileFuncOld compiles only when the
                            // value is exactly C51.
                            if (temp[1].Equals("ARM"))
                            {
                                t_Compilecfg.CompileCMDPath = Config.ArmCompileCMDPath;
                            }
                            else
                                t_Compilecfg.CompileCMDPath = Config.C51CompileCMDPath;
                            t_Compilecfg.ToolSet = temp[1];
                            break;
                        case "MCUName":
                            t_Compilecfg.MCUName = temp[1];
                            break;
                        case "StartupFile":
                            t_Compilecfg.StartupFile=temp[1];
                            break;
                        case "CompileMode":
                            t_Compilecfg.CompileMode = temp[1];
                            break;
                        case "InterruptVector":
                            t_Compilecfg.InterruptVector = temp[1];
                            break;
                        case "MeMoryModel":
                            t_Compilecfg.MeMoryModel = temp[1];
                            break;
                        case "Segments":
                            t_Compilecfg.Segments = temp[1];
                            break;
                        case "MemoryLayout":
                            t_Compilecfg.MemoryLayout = temp[1];
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }

            return t_Compilecfg;
        }
    }
}
