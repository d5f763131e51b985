/*
 * Unit tests for the copy filters, file aging, free-port search, binary serialization, dynamic
 * types and the Run helpers on TaskScheduler. xUnit builds a new instance for each test, so every
 * test works in its own temp directory, held in dir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using ObjServer.code;
using ObjServer.code.utils;
using ObjServer.code.utils.TaskPool;
using Xunit;

namespace ObjServer.Tests
{
    public class UtilsTests
    {
        private readonly string dir = TestEnv.NewTempDir();

        private string[] Names(string folder)
        {
            // Sorting makes the comparisons independent of the order the file system lists files
            // in.
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void CopyFiltersByNameAndExtension()
        {
            string src = Path.Combine(dir, "src");
            Directory.CreateDirectory(src);
            // Four files cover each filter: "test" appears in one name, ".c" starts two extensions
            // plus ".cs", and doc.pdf matches neither.
            foreach (string name in new[] { "unittest.cs", "main.c", "main.cpp", "doc.pdf" })
                File.WriteAllText(Path.Combine(src, name), name);

            // With true only names containing "test" are copied, with false all the others are,
            // and an empty name with false copies all four.
            Copy.CopyDirectoryByFileName(src, Path.Combine(dir, "with"), "test", true);
            Copy.CopyDirectoryByFileName(src, Path.Combine(dir, "without"), "test", false);
            Copy.CopyDirectoryByFileName(src, Path.Combine(dir, "all"), "", false);
            // With ".c" and true, main.c, main.cpp and unittest.cs are all expected, and only
            // doc.pdf is left out.
            Copy.CopyDirectoryByFileExtensionName(src, Path.Combine(dir, "ext"), ".c", true);
            Assert.Equal(new[] { "unittest.cs" }, Names(Path.Combine(dir, "with")));
            Assert.Equal(new[] { "doc.pdf", "main.c", "main.cpp" }, Names(Path.Combine(dir, "without")));
            Assert.Equal(4, Names(Path.Combine(dir, "all")).Length);
            Assert.Equal(new[] { "main.c", "main.cpp", "unittest.cs" }, Names(Path.Combine(dir, "ext")));

            // Names come back without their extension, and only main.c counts for ".c" with false;
            // "pdf" without a dot finds nothing.
            Assert.Equal(new[] { "main" }, Copy.GetFileNamesByExtensionName(src, ".c", false));
            Assert.Empty(Copy.GetFileNamesByExtensionName(src, "pdf", true));
        }

        [Fact]
        public void FileAgingDeletesOldFilesAndEmptyFolders()
        {
            string old = Path.Combine(dir, "old.txt"), fresh = Path.Combine(dir, "new.txt"), empty = Path.Combine(dir, "empty");
            File.WriteAllText(old, "");
            File.WriteAllText(fresh, "");
            // The file is backdated by one hour, which must be past the 600 limit, while the file
            // just written must stay inside it.
            File.SetLastWriteTime(old, DateTime.Now.AddHours(-1));
            Directory.CreateDirectory(empty);
            FileAging.FileDelect(dir, 600);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(fresh));
            Assert.False(Directory.Exists(empty));

            //存放根目录空了也保留
            File.Delete(fresh);
            // Once the root is empty it is expected to stay, while empty subfolders like "empty"
            // are removed.
            FileAging.FileDelect(dir, 600);
            Assert.True(Directory.Exists(dir));
        }

        [Fact]
        public void FindAvailablePortSkipsUdpListener()
        {
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int used = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
                // With the UDP port taken, the search must return a later port.
                Assert.True(FindAvailablePort.FindNextAvailablePort(used) > used);
            }
        }

        [Fact]
        public void SerializationRoundTrips()
        {
            string file = Path.Combine(dir, "obj.bin");
            Serialization.classToFile(file, new List<string> { "a", "b" });
            Assert.Equal(new List<string> { "a", "b" }, Serialization.fileToClass(file));
            //序列化中途失败，文件保留原内容
            Serialization.classToFile(file, new List<object> { "c", this });
            Assert.Equal(new List<string> { "a", "b" }, Serialization.fileToClass(file));

            string missing = Path.Combine(dir, "missing.bin");
            // A missing file gives null, and an empty file is left behind at that path.
            Assert.Null(Serialization.fileToClass(missing));
            Assert.Equal(0, new FileInfo(missing).Length);

            string text = Path.Combine(dir, "text.txt");
            Serialization.writeFile(text, "long old content");
            // The shorter second write must replace the longer text, not overwrite only its start.
            Serialization.writeFile(text, "new");
            Assert.Equal("new", Serialization.readFile(text));
        }

        [Fact]
        public void DynamicClassPropertiesSetAndRead()
        {
            Type type = DynamicClasses.DynamicCreateClass("Device", new List<object[]> { new object[] { typeof(int), "Id" }, new object[] { typeof(string), "Name" } });
            object device = Activator.CreateInstance(type);
            // NonPublic is included so the lookup succeeds whether the generated properties are
            // public or not.
            PropertyInfo id = type.GetProperty("Id", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            PropertyInfo name = type.GetProperty("Name", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            id.SetValue(device, 7);
            name.SetValue(device, "C51");
            Assert.Equal(7, id.GetValue(device));
            Assert.Equal("C51", name.GetValue(device));
        }

        [Fact]
        public void RunHelperPassesErrorsAndReturnsDefault()
        {
            Config.LogFilePaht = Path.Combine(dir, "log.txt");
            Exception seen = null;
            // The exception thrown reaches the error callback, the generic Run returns
            // default(int) (0) when its body throws, and the failure is expected in the log file
            // set above under "ThreadUtil.Run".
            TaskScheduler.Default.Run(() => { throw new InvalidOperationException("boom"); }, e => seen = e).Wait();
            Assert.Equal("boom", seen.Message);
            Assert.Equal(0, TaskScheduler.Default.Run<int>(() => { throw new InvalidOperationException(); }).Result);
            Assert.Equal(5, TaskScheduler.Default.Run<int>(() => 5).Result);
            Assert.Contains("ThreadUtil.Run", File.ReadAllText(Config.LogFilePaht));
        }
    }
}
