using Device_Resources;
using ObjServer.code.utils;
using Xunit;

namespace ObjServer.Tests
{
    public class CmdTests
    {
        [Fact]
        public void RunCmdReturnsStandardErrorOnly()
        {
            TestEnv.UseStubs();
            string output = new Cmd().RunCmd("ipconfig && nosuchprogram");
            Assert.Contains("'nosuchprogram' is not recognized", output);
            Assert.DoesNotContain("IPv4 Address", output);
        }

        [Fact]
        public void LocalIpAdressIncludesLoopback()
        {
            TestEnv.UseStubs();
            Assert.Contains("127.0.0.1", InternetUtile.getLocalIpAdress("IPv4 Address"));
        }
    }
}
