/*
 * Shared paths and helpers for the tests, all derived from the test assembly's base directory. The
 * assembly attribute turns off parallel test runs, so tests that change the static Config, PATH or
 * a running server do not overlap.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObjServer.Tests
{
    /*测试环境：仓库目录、替身目录（加入 PATH）、临时目录*/
    public static class TestEnv
    {
        public static readonly string TestDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Goes five levels up from the output folder, for example
        /// .../tests/ObjServer.Tests/bin/Debug/net48/ → net48, Debug, bin, ObjServer.Tests, tests →
        /// the repository root.
        /// </summary>
        public static readonly string RepoRoot = Path.GetFullPath(Path.Combine(TestDir, "../../../../.."));
        public static readonly string StubsBin = Path.Combine(RepoRoot, "stubs/bin");
        public static readonly string DataDir = Path.Combine(RepoRoot, "tests/ObjServer.Tests/Data");

        /*把 stubs/bin 放进 PATH：cmd.exe 和 Keil 工具的替身*/
        public static void UseStubs()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepends only when the stubs are not already first, so repeated calls do not keep
            // growing PATH.
            if (!path.StartsWith(StubsBin)) Environment.SetEnvironmentVariable("PATH", StubsBin + Path.PathSeparator + path);
        }

        public static string NewTempDir()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets a new
            // directory; nothing here deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "objserver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /*回环地址上一个空闲的 TCP 端口*/
        public static int FreePort()
        {
            // Port 0 lets the OS pick a port; the listener is stopped before returning so the
            // caller can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /*复制一个目录树*/
        public static void CopyTree(string from, string to)
        {
            // Rebuilds each subdirectory by swapping the from prefix for to, creates to itself so
            // an empty tree still yields a folder, and then copies files with overwrite.
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to), true);
        }
    }
}
