/*
 * Compiles the sample C51 and ARM projects end to end with the stub Keil tools. The tests check
 * CompileState, HexName, the scatter and hex files, log.txt, and the zip served by
 * OperateHttp.SendFile. Each test's temp folder becomes Config.FileDepositPath and holds the
 * server log. Each Compile call uses its own port number, so its client folder is separate. The
 * last test checks parsing of a legacy compilecfg.txt and of a Keil project file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ObjServer.code;
using ObjServer.code.utils.CompileUtile;
using ObjServer.server;
using Xunit;

namespace ObjServer.Tests
{
    public class CompileTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own deposit folder.
        /// </summary>
        private readonly string deposit = TestEnv.NewTempDir();

        /// <summary>
        /// Config is static, so this relies on xUnit running the tests of one class one after
        /// another.
        /// </summary>
        public CompileTests()
        {
            TestEnv.UseStubs();
            Config.FileDepositPath = deposit;
            Config.C51CompileCMDPath = TestEnv.StubsBin;
            Config.ArmCompileCMDPath = TestEnv.StubsBin;
            Config.LogFilePaht = Path.Combine(deposit, "server.log");
        }

        /*把测试工程放到客户端目录 FileDepositPath/ip/port/工程名 并编译*/
        private ClientEntity Compile(string project, int port, Action<string> edit = null)
        {
            ClientEntity TCE = new ClientEntity { Name = "127.0.0.1:" + port, FileName = project };
            string projPath = Path.Combine(deposit, "127.0.0.1", port.ToString(), project);
            TestEnv.CopyTree(Path.Combine(TestEnv.DataDir, project), projPath);
            if (edit != null) edit(projPath);
            new ProjectMainFrm().CompileFunc(TCE, new CancellationTokenSource());
            return TCE;
        }

        [Fact]
        public void ArmProjectWritesScatterAndHex()
        {
            ClientEntity TCE = Compile("armproj", 1);
            string output = Path.Combine(deposit, "127.0.0.1/1/armproj/Output");
            Assert.True(TCE.CompileState);
            Assert.Equal("armdemo", TCE.HexName);
            string sct = File.ReadAllText(Path.Combine(output, "Scatter.sct"));
            Assert.Contains("LR_IROM1 0x00000000 0x8000", sct);
            Assert.Contains("RW_IRAM1 0x20000000 ", sct);
            // The file must end with the end-of-file record. For count 0, address 0 and type 1,
            // the stub's HexRecord gives the checksum (-1) & 0xFF = FF.
            Assert.EndsWith(":00000001FF\r\n", File.ReadAllText(Path.Combine(output, "armdemo.hex")));

            //列表文件不在 List 目录时，从编译器的错误输出数警告
            TCE = Compile("armproj", 3, dir =>
            {
                string uvprojx = Path.Combine(dir, "Project/armdemo.uvprojx");
                // Rewriting ../List/ to ../Listings/ moves the listings out of List. The #warning
                // appended to main.c is the single warning expected below.
                File.WriteAllText(uvprojx, File.ReadAllText(uvprojx).Replace("../List/", "../Listings/"));
                File.AppendAllText(Path.Combine(dir, "User/main.c"), "#warning check clock\n");
            });
            Assert.True(TCE.CompileState);
            Assert.Contains("编译成功！！0(Errors),1(Warnings)", File.ReadAllText(Path.Combine(deposit, "127.0.0.1/3/armproj/log.txt")));
        }

        [Fact]
        public void C51ErrorFailsAndSendsNoHex()
        {
            ClientEntity TCE = Compile("c51proj", 2, dir => File.AppendAllText(Path.Combine(dir, "User/main.c"), "#error missing header\n"));
            Assert.False(TCE.CompileState);
            string log = File.ReadAllText(Path.Combine(deposit, "127.0.0.1/2/c51proj/log.txt"));
            Assert.Contains("*** ERROR IN LINE 3 OF ../User/main.c: missing header", log);
            Assert.Contains("编译失败!1(Errors),1(Warnings)", log);

            Constant.HttpPort = TestEnv.FreePort();
            Config.Ip = "127.0.0.1";
            OperateHttp.startListener(TCE);
            // SendFile blocks in GetContext, so it is started on a task before the download
            // request is made.
            Task send = Task.Run(() => OperateHttp.SendFile(TCE));
            using (WebClient web = new WebClient())
            using (ZipArchive archive = new ZipArchive(new MemoryStream(web.DownloadData("http://127.0.0.1:" + Constant.HttpPort + "/127.0.0.1/2/PleaDown"))))
            {
                // With CompileState false, the zip carries log.txt and no hex.
                Assert.Equal(new[] { "log.txt" }, archive.Entries.Select(e => e.FullName));
            }
            send.Wait();
            TCE.HttpListener.Close();

            //工具目录里缺汇编器或链接器
            string tools = TestEnv.NewTempDir();
            // Only C51, LX51 and Ohx51 are copied, so the added startup.a51 has no assembler.
            // Deleting LX51 afterwards leaves the plain project without a linker.
            Config.C51CompileCMDPath = tools;
            foreach (string tool in new[] { "C51.exe", "LX51.exe", "Ohx51.exe" })
                File.Copy(Path.Combine(TestEnv.StubsBin, tool), Path.Combine(tools, tool));
            Assert.False(Compile("c51proj", 4, dir =>
            {
                File.WriteAllText(Path.Combine(dir, "User/startup.a51"), "END\n");
                string cfg = Path.Combine(dir, "compilecfg.ini");
                // Replacing "]" inserts one more FilePath entry at the end of the file list.
                File.WriteAllText(cfg, File.ReadAllText(cfg).Replace("]", ",{\"FilePath\":\"../User/startup.a51\"}]"));
            }).CompileState);
            File.Delete(Path.Combine(tools, "LX51.exe"));
            Assert.False(Compile("c51proj", 5).CompileState);
        }

        [Fact]
        public void LegacyConfigAndKeilFileAreParsed()
        {
            Config.C51CompileCMDPath = "c51-tools";
            Config.ArmCompileCMDPath = "arm-tools";
            string cfg = Path.Combine(deposit, "compilecfg.txt");
            ProjectMainFrm pm = new ProjectMainFrm();
            // The legacy text config picks the tool path from ToolSet.
            File.WriteAllText(cfg, "ToolSet=ARM\nMCUName=STM32\n");
            Assert.Equal("arm-tools", pm.parseConfig(cfg).CompileCMDPath);
            File.WriteAllText(cfg, "ToolSet=C51\nMeMoryModel=SMALL\n");
            Compilecfg c51 = pm.parseConfig(cfg);
            Assert.Equal("c51-tools", c51.CompileCMDPath);
            Assert.Equal("SMALL", c51.MeMoryModel);

            TestEnv.CopyTree(Path.Combine(TestEnv.DataDir, "c51proj"), Path.Combine(deposit, "c51proj"));
            string list, obj, hex, ic;
            // The sample demo.uvproj gives the list folder, the object folder, the hex name and
            // the ic value, in that order.
            Assert.True(ProjectMainFrm.GetPathFromKeilFile(Path.Combine(deposit, "c51proj/Project/demo.uvproj"), out list, out obj, out hex, out ic));
            Assert.Equal(new[] { "../List/", "../Output/", "demo", "STC8" }, new[] { list, obj, hex, ic });
        }
    }
}
