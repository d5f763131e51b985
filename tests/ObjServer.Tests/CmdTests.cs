/*
 * Checks Cmd and InternetUtile against the stub tools. The output of a successful command must
 * come before a failed command's error text, long error output must not hang, and the local IPv4
 * list must contain loopback.
 */
using System.Linq;
using System.Threading.Tasks;
using Device_Resources;
using ObjServer.code.utils;
using Xunit;

namespace ObjServer.Tests
{
    public class CmdTests
    {
        [Fact]
        public void RunCmdReturnsOutputThenError()
        {
            TestEnv.UseStubs();
            string output = new Cmd().RunCmd("ipconfig && nosuchprogram");
            Assert.Contains("IPv4 Address", output);
            Assert.True(output.IndexOf("'nosuchprogram' is not recognized") > output.IndexOf("IPv4 Address"));

            //错误输出超过管道缓冲区
            string many = string.Join("\n", Enumerable.Repeat("nosuchprogram", 2000));
            // Running on a task with a 60 s limit makes a hang fail the test instead of blocking
            // it.
            Task<string> run = Task.Run(() => new Cmd().RunCmd(many));
            Assert.True(run.Wait(60000));
            Assert.Equal(2000, run.Result.Split('\n').Count(l => l.Contains("is not recognized")));
        }

        [Fact]
        public void LocalIpAdressIncludesLoopback()
        {
            TestEnv.UseStubs();
            Assert.Contains("127.0.0.1", InternetUtile.getLocalIpAdress("IPv4 Address"));
        }
    }
}
