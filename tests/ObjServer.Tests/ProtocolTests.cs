/*
 * Unit tests for the frame helpers in OperateString, the JSON helpers, the text form and range
 * checks of Config, and the log writers. The frame test builds one frame with splicing and feeds
 * it to a buffer in two pieces, with stray bytes before and after. It checks that findFirstMsg
 * returns nothing until the frame is whole, and then returns exactly that frame. Config and the
 * log settings are static, so each test sets the values it reads before it uses them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Device_Resources.Log;
using ObjServer.code;
using ObjServer.code.utils;
using ObjServer.code.utils.CompileUtile;
using Xunit;

namespace ObjServer.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void FrameSurvivesSplitDeliveryAndLeadingBytes()
        {
            // The header map holds one non-ASCII value and one null value, so the round trip shows
            // that both survive encoding.
            byte[] frame = OperateString.splicing(new Dictionary<string, string> { { "UpFile", "工程" }, { "DownFile", null } }, "body", OperateString.MSG);
            // Two bytes that belong to no frame, followed by only the first seven bytes of the
            // frame, model a split delivery with leading noise.
            byte[] first = new byte[] { 1, 2 }.Concat(frame.Take(7)).ToArray();
            byte[] buffer = OperateString.mergeArray(new byte[0], first);
            Assert.False(OperateString.judgeMsgFull(buffer));
            // findFirstMsg takes the buffer by ref and returns null while no complete frame is
            // present, so the same buffer can keep growing.
            Assert.Null(OperateString.findFirstMsg(ref buffer));

            // The second piece brings the rest of the frame plus one extra byte (9), which models
            // the start of the next delivery.
            buffer = OperateString.mergeArray(buffer, frame.Skip(7).Concat(new byte[] { 9 }).ToArray());
            byte[] found = OperateString.findFirstMsg(ref buffer);
            Assert.Equal(frame, found);
            // After extraction only the byte after the frame remains, so the leading 1 and 2 were
            // dropped along with the frame.
            Assert.Equal(new byte[] { 9 }, buffer);
            Assert.True(OperateString.judgeMsgFull(found));

            string data = OperateString.getData(OperateString.partitionMsg(found).Single());
            Dictionary<string, string> heads = OperateString.getHeads(data);
            Assert.Equal("工程", heads["UpFile"]);
            // Checking ContainsKey as well as the null value tells a key that was sent with no
            // value apart from a key that was lost.
            Assert.True(heads.ContainsKey("DownFile") && heads["DownFile"] == null);
            Assert.Equal("body", OperateString.getMag(data));
        }

        [Fact]
        public void JsonRoundTripKeepsCompileConfig()
        {
            RemoteCompileCoufig cfg = OperateString.JsonToObject<RemoteCompileCoufig>(
                File.ReadAllText(Path.Combine(TestEnv.DataDir, "armproj/compilecfg.ini")));
            Assert.Equal(COMPILETYPE.ARM, cfg.isARMProject);
            RemoteCompileCoufig back = OperateString.JsonToObject<RemoteCompileCoufig>(OperateString.ObjectToJson(cfg));
            // Index 1 reaches the second entry of a nested list, so nested items must survive
            // ObjectToJson followed by JsonToObject.
            Assert.Equal("../User/startup.s", back.sourceFileMsg[1].FilePath);
            Assert.Equal("0x8000", back.romSize);
        }

        /// <summary>
        /// Builds a full valid configuration from "key=value" lines separated by \r\n; each range
        /// case below starts from it.
        /// </summary>
        private static void SetValidConfig()
        {
            Config.stringToAttribute("ClientObjSurviveTime=60\r\nCoreThreadCount=2\r\nMaxThreadCount=4\r\nFileDepositPath=dep\r\n"
                + "C51CompileCMDPath=c51\r\nArmCompileCMDPath=arm\r\nIp=127.0.0.1\r\nPort=9000\r\nLogFilePaht=log.txt");
        }

        [Fact]
        public void ConfigRoundTripAndRanges()
        {
            SetValidConfig();
            string text = Config.attributeToString();
            // Parsing the text with one value changed must give that same text back, so the two
            // conversions are inverse for these keys.
            Config.stringToAttribute(text.Replace("9000", "9001"));
            Assert.Equal(text.Replace("9000", "9001"), Config.attributeToString());
            Assert.True(Config.checkConfig());

            // Each action moves one setting out of range from the valid base: an empty deposit
            // path, a survive time of 0 or 1801, a maximum of 151 threads, a core count of 5
            // against a maximum of 4, or an empty port.
            System.Action[] breaks =
            {
                () => Config.FileDepositPath = "",
                () => Config.ClientObjSurviveTime = 0,
                () => Config.ClientObjSurviveTime = 1801,
                () => Config.MaxThreadCount = 151,
                () => Config.CoreThreadCount = 5,
                () => Config.Port = "",
            };
            foreach (System.Action breakIt in breaks)
            {
                // The reset keeps only one setting wrong at a time; otherwise an earlier break
                // would make every later assert pass anyway.
                SetValidConfig();
                breakIt();
                Assert.False(Config.checkConfig());
            }
        }

        [Fact]
        public void LogLinesReachFileAndInfileReachesAddMsg()
        {
            Config.LogFilePaht = "";
            Assert.False(LogUtile.LOGI(LogType.NONE, "nowhere"));

            Config.LogFilePaht = Path.Combine(TestEnv.NewTempDir(), "log.txt");
            string shown = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The callback stores the text and then signals the event, and the test waits up to
            // 5000 ms for it rather than reading shown right away.
            OutPutLog.addMsg = s => { shown = s; done.Set(); };
            // Only the INFILE line is expected to reach addMsg; both lines are expected in the
            // file, in call order, each with its level letter and type name before the text.
            OutPutLog.LOGW(LogType.NONE, "quiet line");
            OutPutLog.LOGI(LogType.INFILE, "shown line");
            Assert.True(done.WaitOne(5000));
            Assert.EndsWith(":shown line", shown);
            string[] lines = File.ReadAllLines(Config.LogFilePaht);
            Assert.EndsWith(" W NONE quiet line", lines[0]);
            Assert.EndsWith(" I INFILE shown line", lines[1]);
        }
    }
}
