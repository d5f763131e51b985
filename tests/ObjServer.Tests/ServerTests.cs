/*
 * Integration tests that run the built server as a separate mono process on loopback and act as a
 * client. Header frames travel over TCP, and uploads and downloads go over HTTP on the next port
 * up. ServerFixture copies the build output to a temp directory, writes a config that points both
 * compilers at the stub directory, starts the process, and polls the log for the "[OperateServer]"
 * marker. xUnit shares one fixture across all ServerTests, and Dispose kills the process. Receive
 * keeps unread bytes in the buffer field between calls, so frames that are split or joined across
 * reads are still handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ObjServer.code;
using ObjServer.code.utils;
using ObjServer.server;
using Xunit;

namespace ObjServer.Tests
{
    /*从程序输出目录的副本启动 mono ObjServer.exe，配置在回环地址上*/
    public class ServerFixture : IDisposable
    {
        public readonly string ExeDir = TestEnv.NewTempDir();
        public readonly string LogFile;
        public readonly int Port;
        private readonly Process server;

        public ServerFixture()
        {
            LogFile = Path.Combine(ExeDir, "log.txt");
            Port = TestEnv.FreePort();
            CopyProgram(ExeDir);
            Directory.CreateDirectory(Path.Combine(ExeDir, "Config"));
            // Writes the config in the same "key=value\r\n" form that Config parses; the survive
            // time and thread counts are not written here.
            File.WriteAllText(Path.Combine(ExeDir, "Config/ServerConfig.ini"),
                "FileDepositPath=" + Path.Combine(ExeDir, "deposit") + "\r\nC51CompileCMDPath=" + TestEnv.StubsBin
                + "\r\nArmCompileCMDPath=" + TestEnv.StubsBin + "\r\nIp=127.0.0.1\r\nPort=" + Port + "\r\nLogFilePaht=" + LogFile);
            server = StartServer(ExeDir);
            // Polls every 100 ms, for at most 300 tries (about 30 s), until the log exists and
            // contains the marker; on timeout the loop just ends, so a server that never starts
            // shows up later as test failures.
            for (int i = 0; i < 300 && !(File.Exists(LogFile) && File.ReadAllText(LogFile).Contains("[OperateServer]")); i++)
                Thread.Sleep(100);
        }

        public static void CopyProgram(string to)
        {
            // The test output folder is .../<configuration>/<framework>, so the name of its parent
            // gives the configuration used to find the matching src/bin/<configuration>/net48
            // build.
            string configuration = Path.GetFileName(Path.GetFullPath(Path.Combine(TestEnv.TestDir, "..")));
            TestEnv.CopyTree(Path.Combine(TestEnv.RepoRoot, "src/bin", configuration, "net48"), to);
        }

        public static Process StartServer(string exeDir)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "ObjServer.exe");
            psi.WorkingDirectory = exeDir;
            psi.UseShellExecute = false;
            // Standard output is redirected and then read asynchronously by BeginOutputReadLine,
            // so the pipe keeps being drained while the server runs.
            psi.RedirectStandardOutput = true;
            // Putting the stub directory first in PATH makes the commands the server launches
            // resolve to the stubs.
            psi.EnvironmentVariables["PATH"] = TestEnv.StubsBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = Process.Start(psi);
            process.BeginOutputReadLine();
            return process;
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    public class ServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture fixture;
        /// <summary>
        /// Holds bytes read past the end of a frame until the next Receive; xUnit creates a new
        /// instance for each test, so it starts empty each time.
        /// </summary>
        private byte[] buffer = new byte[0];

        public ServerTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static void Send(TcpClient tcp, string key, string value)
        {
            // Each message carries a single header and an empty body.
            byte[] frame = OperateString.splicing(new Dictionary<string, string> { { key, value } }, "", OperateString.MSG);
            tcp.GetStream().Write(frame, 0, frame.Length);
        }

        /*读下一帧的协议头；连接关闭时返回 null*/
        private Dictionary<string, string> Receive(TcpClient tcp)
        {
            byte[] frame;
            byte[] chunk = new byte[1024];
            // Tries to cut a whole frame from the buffer; if none is there, reads up to 1024 bytes
            // and appends them. A read of 0 means the peer closed, and the 60 s ReceiveTimeout set
            // in Connect makes a stalled read throw.
            while ((frame = OperateString.findFirstMsg(ref buffer)) == null)
            {
                int count = tcp.GetStream().Read(chunk, 0, chunk.Length);
                if (count == 0) return null;
                buffer = OperateString.mergeArray(buffer, chunk.Take(count).ToArray());
            }
            return OperateString.getHeads(OperateString.getData(OperateString.partitionMsg(frame)[0]));
        }

        private TcpClient Connect(out string url)
        {
            TcpClient tcp = new TcpClient("127.0.0.1", fixture.Port);
            tcp.ReceiveTimeout = 60000;
            IPEndPoint local = (IPEndPoint)tcp.Client.LocalEndPoint;
            url = "http://127.0.0.1:" + (fixture.Port + 1) + "/" + local.Address + "/" + local.Port + "/";
            Assert.True(Receive(tcp).ContainsKey("UpOk"));
            return tcp;
        }

        [Fact]
        public void C51SessionReturnsHexAndLog()
        {
            string url;
            using (TcpClient tcp = Connect(out url))
            using (WebClient web = new WebClient())
            {
                // The expected order is UpFile with the project name, then PUT of the zip to
                // PleaUp, CompileOk with UdpPort, DownOk, DownFile, GET of PleaDown, and finally
                // the server closing the connection.
                Send(tcp, "UpFile", "c51proj");
                string zip = Path.Combine(TestEnv.NewTempDir(), "c51proj.zip");
                ZipFile.CreateFromDirectory(Path.Combine(TestEnv.DataDir, "c51proj"), zip);
                web.UploadData(url + "PleaUp", "PUT", File.ReadAllBytes(zip));
                Dictionary<string, string> compile = Receive(tcp);
                Assert.True(compile.ContainsKey("CompileOk") && compile.ContainsKey("UdpPort"));
                Assert.True(Receive(tcp).ContainsKey("DownOk"));
                Send(tcp, "DownFile", null);
                byte[] result = web.DownloadData(url + "PleaDown");
                Assert.Null(Receive(tcp));

                using (ZipArchive archive = new ZipArchive(new MemoryStream(result)))
                {
                    string log = new StreamReader(archive.GetEntry("log.txt").Open()).ReadToEnd();
                    Assert.Contains("编译工程c51proj", log);
                    Assert.Contains("编译成功！！0(Errors),1(Warnings)", log);
                    string hex = new StreamReader(archive.GetEntry("demo.hex").Open()).ReadToEnd();
                    Assert.EndsWith(":00000001FF\r\n", hex);
                    // Reads the Intel HEX text by keeping only data records (type "00"); each one
                    // has its byte count in characters 1–2 and its data from character 9 on, two
                    // hex digits per byte, so ":02000000AABB.." yields AA BB.
                    byte[] data = hex.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Where(r => r.Substring(7, 2) == "00")
                        .SelectMany(r => Enumerable.Range(0, Convert.ToInt32(r.Substring(1, 2), 16)).Select(i => Convert.ToByte(r.Substring(9 + 2 * i, 2), 16))).ToArray();
                    byte[] main = File.ReadAllBytes(Path.Combine(TestEnv.DataDir, "c51proj/User/main.c"));
                    byte[] util = File.ReadAllBytes(Path.Combine(TestEnv.DataDir, "c51proj/User/util.c"));
                    // The expected payload is the bytes of the two source files back to back, in
                    // either order.
                    Assert.True(data.SequenceEqual(main.Concat(util)) || data.SequenceEqual(util.Concat(main)));
                }
            }
        }

        [Fact]
        public void CloseOrLeavingCancelsTheJob()
        {
            // Runs twice: once sending Close before leaving, and once just dropping the
            // connection.
            foreach (bool sendClose in new[] { true, false })
            {
                // Remembers the log length so that only lines written after this point are
                // searched.
                long logStart = new FileInfo(fixture.LogFile).Length;
                string url, added = "";
                using (TcpClient tcp = Connect(out url))
                {
                    if (sendClose)
                    {
                        Send(tcp, "Close", null);
                        Assert.Null(Receive(tcp));
                    }
                }
                for (int i = 0; i < 50 && !added.Contains("FileCompile=="); i++)
                {
                    Thread.Sleep(100);
                    // FileShare.ReadWrite lets this read open the file even while another handle
                    // has it open for writing.
                    using (FileStream fs = new FileStream(fixture.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        fs.Position = logStart;
                        added = new StreamReader(fs).ReadToEnd();
                    }
                }
                Assert.Contains("FileCompile==", added);
                // The absence of both markers shows the job ended through cancellation, not by
                // running a compile or by timing out.
                Assert.DoesNotContain("[IsFileCompile]", added);
                Assert.DoesNotContain("Timed out", added);
            }
        }

        [Fact]
        public void ClosingFromTwoThreadsAtOnceThrowsNothing()
        {
            // This test calls server classes in-process, so it sets the static Config.Ip and a
            // free Constant.HttpPort before each startListener.
            Config.Ip = "127.0.0.1";
            Constant.HttpPort = TestEnv.FreePort();
            // A loopback listener on port 0 serves as the remote end of every TcpClient; each
            // round accepts and closes one connection.
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            int thrown = 0;
            for (int i = 0; i < 50; i++)
            {
                ClientEntity TCE = new ClientEntity { Name = "127.0.0.1:" + i, TcpClient = new TcpClient("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port) };
                OperateHttp.startListener(TCE);
                // The Barrier(2) releases both threads together, so the two CloseTcpClient calls
                // overlap; 50 rounds make such an overlap likely, and Interlocked counts
                // exceptions from either thread.
                Barrier barrier = new Barrier(2);
                ThreadStart close = () =>
                {
                    barrier.SignalAndWait();
                    try { OperateServer.CloseTcpClient(TCE); }
                    catch (Exception) { Interlocked.Increment(ref thrown); }
                };
                Thread other = new Thread(close);
                other.Start();
                close();
                other.Join();
                peer.AcceptTcpClient().Close();
            }
            peer.Stop();
            Assert.Equal(0, thrown);
        }

        [Fact]
        public void RefusesEmptyConfigAndWritesDefaults()
        {
            string dir = TestEnv.NewTempDir();
            ServerFixture.CopyProgram(dir);
            Process process = ServerFixture.StartServer(dir);
            // The copied program has no config file, so the server is expected to exit with code 1
            // within 60 s after writing defaults: survive time 300, core thread count 8 and an
            // empty FileDepositPath.
            Assert.True(process.WaitForExit(60000));
            Assert.Equal(1, process.ExitCode);
            string written = File.ReadAllText(Path.Combine(dir, "Config/ServerConfig.ini"));
            Assert.StartsWith("ClientObjSurviveTime=300\r\nCoreThreadCount=8\r\n", written);
            Assert.Contains("\r\nFileDepositPath=\r\n", written);
        }
    }
}
