/*
 * 替身：代替 Windows 的命令解释器 cmd.exe、ipconfig，以及 Keil 的命令行工具
 * C51、A51、LX51、Ohx51（C51）和 armcc、armasm、armlink、fromelf（ARM）。
 * 同一个程序按启动时的文件名扮演其中一个。它不真正编译：读写真实的文件，
 * 源文件中含 #error 的行是错误、含 #warning 的行是警告，目标文件就是源文件的字节，
 * 链接把目标文件依次拼接，hex 文件是这些字节的 Intel HEX 记录。
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Keil
{
    public class Program
    {
        private const string NL = "\r\n";
        /*重定向：1> "f"、> "f"、2> "f"、1>&2*/
        private const string Redirect = @"(?<=^|\s)([12]?)>\s*(&2|""[^""]*""|\S+)";

        public static int Main(string[] args)
        {
            string name = Path.GetFileNameWithoutExtension(typeof(Program).Assembly.Location).ToLower();
            //Windows 的工具认反斜杠路径
            args = args.Select(a => a.Replace('\\', '/')).ToArray();
            switch (name)
            {
                case "cmd": return RunCmd();
                case "c51": return CompileC51(args, "C51 COMPILATION COMPLETE.  {0} WARNING(S),  {1} ERROR(S)");
                case "a51": return CompileC51(args, "ASSEMBLY COMPLETE.  {0} WARNING(S), {1} ERROR(S)");
                case "armcc": return CompileArm(args, false);
                case "armasm": return CompileArm(args, true);
                case "lx51": return LinkC51(args);
                case "armlink": return LinkArm(args);
                case "ohx51": return ToHex(args[0], Directive(string.Join(" ", args), "HEXFILE"), Console.Out, "*** ERROR: CANNOT READ ");
                case "fromelf": return ToHex(args.Last(a => !a.StartsWith("-")), Option(args, "--output="), Console.Error, "Error: cannot open ");
                case "ipconfig": return IpConfig();
            }
            Console.Error.WriteLine("unknown tool name: " + name);
            return 1;
        }

        #region cmd.exe
        /*逐行读取标准输入直到 exit；&& 连接的部分前一个成功才执行下一个*/
        private static int RunCmd()
        {
            string line;
            int code = 0;
            while ((line = Console.In.ReadLine()) != null && line.Trim() != "exit")
            {
                // cmd.exe also understands ||, & and pipes. This stub splits only on &&, so any
                // other operator stays inside a command's text.
                foreach (string part in line.Replace('\\', '/').Split(new[] { "&&" }, StringSplitOptions.None))
                {
                    code = RunPart(part.Trim());
                    if (code != 0) break;
                }
            }
            return code;
        }

        /// <summary>
        /// A bare drive such as D: succeeds here without changing anything, whereas cmd.exe makes
        /// that drive current. cd here also changes drive, which cmd.exe does only with /d.
        /// </summary>
        private static int RunPart(string part)
        {
            //盘符切换
            if (Regex.IsMatch(part, @"^\S*:$")) return 0;
            Match cd = Regex.Match(part, @"^cd\s+""?([^""]*)""?$", RegexOptions.IgnoreCase);
            if (cd.Success)
            {
                try
                {
                    Directory.SetCurrentDirectory(cd.Groups[1].Value.Trim());
                    return 0;
                }
                catch (Exception)
                {
                    Console.Error.WriteLine("The system cannot find the path specified.");
                    return 1;
                }
            }

            Match cmd = Regex.Match(part, @"^(?:""([^""]*)""|(\S+))(.*)$");
            string program = (cmd.Groups[1].Success ? cmd.Groups[1].Value : cmd.Groups[2].Value).Trim();
            string arguments = cmd.Groups[3].Value;
            string outFile = null, errFile = null;
            bool outToErr = false;
            foreach (Match r in Regex.Matches(arguments, Redirect))
            {
                string target = r.Groups[2].Value.Trim('"');
                if (r.Groups[1].Value == "2") errFile = target;
                else if (target == "&2") outToErr = true;
                else outFile = target;
            }
            arguments = Regex.Replace(arguments, Redirect, "").Trim();

            string path = FindProgram(program);
            if (path == null)
            {
                // cmd.exe adds a second line, "operable program or batch file.", and sets exit
                // code 9009. This stub writes only this line and returns 1.
                Console.Error.WriteLine("'" + program + "' is not recognized as an internal or external command,");
                return 1;
            }
            ProcessStartInfo psi = new ProcessStartInfo(path, arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            using (Stream stdout = outFile != null ? File.Create(outFile) : outToErr ? Console.OpenStandardError() : Console.OpenStandardOutput())
            using (Stream stderr = errFile != null ? File.Create(errFile) : Console.OpenStandardError())
            {
                Thread copyErr = new Thread(() => p.StandardError.BaseStream.CopyTo(stderr));
                copyErr.Start();
                p.StandardOutput.BaseStream.CopyTo(stdout);
                copyErr.Join();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /*带路径的按路径找，裸名字在 PATH 中找，也试加 .exe*/
        private static string FindProgram(string program)
        {
            // For a bare name, cmd.exe searches the current folder before PATH and tries each
            // PATHEXT extension. This stub skips the current folder and adds only .exe.
            IEnumerable<string> dirs = program.Contains("/")
                ? new[] { "" }
                : Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator);
            foreach (string dir in dirs)
            {
                string path = dir == "" ? program : Path.Combine(dir, program);
                if (File.Exists(path)) return path;
                if (File.Exists(path + ".exe")) return path + ".exe";
            }
            return null;
        }
        #endregion

        #region 编译器和汇编器
        /*读源文件：每个含 #error 或 #warning 的行，行号、是否错误、文本*/
        private static List<Tuple<int, bool, string>> Diagnose(string[] lines)
        {
            List<Tuple<int, bool, string>> diags = new List<Tuple<int, bool, string>>();
            for (int i = 0; i < lines.Length; i++)
            {
                // Unlike a real preprocessor, this counts any line holding #error or #warning,
                // even inside a comment, a string or a skipped #if block.
                Match m = Regex.Match(lines[i], @"#(error|warning)\b\s*(.*)");
                if (m.Success) diags.Add(Tuple.Create(i + 1, m.Groups[1].Value == "error", m.Groups[2].Value.Trim()));
            }
            return diags;
        }

        /*C51/A51：PRINT(lst) 或 PR(lst)，OBJECT(obj) 或 C51 的 SRC(file)，默认源文件旁的 .obj*/
        private static int CompileC51(string[] args, string summary)
        {
            string all = string.Join(" ", args);
            string source = args[0];
            string lst = Directive(all, "PRINT") ?? Directive(all, "PR");
            string obj = Directive(all, "OBJECT") ?? Directive(all, "SRC") ?? Path.ChangeExtension(source, ".obj");
            if (!File.Exists(source))
            {
                Console.WriteLine("*** FATAL ERROR: CANNOT OPEN SOURCE FILE " + source);
                return 3;
            }
            string[] lines = File.ReadAllLines(source);
            List<Tuple<int, bool, string>> diags = Diagnose(lines);
            StringBuilder listing = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                listing.Append(string.Format("{0,6}   {1}", i + 1, lines[i]) + NL);
                foreach (Tuple<int, bool, string> d in diags.Where(d => d.Item1 == i + 1))
                    listing.Append("*** " + (d.Item2 ? "ERROR" : "WARNING") + " IN LINE " + d.Item1 + " OF " + source + ": " + d.Item3 + NL);
            }
            int errors = diags.Count(d => d.Item2);
            int warnings = diags.Count - errors;
            listing.Append(NL + string.Format(summary, warnings, errors) + NL);
            if (lst != null) File.WriteAllText(lst, listing.ToString());
            if (errors == 0) File.WriteAllBytes(obj, File.ReadAllBytes(source));
            Console.Write(string.Format(summary, warnings, errors) + NL);
            return errors > 0 ? 2 : warnings > 0 ? 1 : 0;
        }

        /*armcc：-o"obj" --list_dir="dir"；armasm：-o"obj" --list "lst"*/
        private static int CompileArm(string[] args, bool isAsm)
        {
            string obj = null, lst = null, listDir = null, source = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("-o")) obj = args[i].Substring(2);
                else if (args[i].StartsWith("--list_dir=")) listDir = args[i].Substring("--list_dir=".Length);
                else if (isAsm && args[i] == "--list") lst = args[++i];
                else if (!args[i].StartsWith("-")) source = args[i];
            }
            if (listDir != null) lst = Path.Combine(listDir, Path.GetFileNameWithoutExtension(source) + ".lst");
            if (!File.Exists(source))
            {
                Console.Error.WriteLine("Error: cannot open source input file \"" + source + "\"");
                return 1;
            }
            string[] lines = File.ReadAllLines(source);
            List<Tuple<int, bool, string>> diags = Diagnose(lines);
            StringBuilder listing = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
                listing.Append(string.Format("{0,6}  {1}", i + 1, lines[i]) + NL);
            foreach (Tuple<int, bool, string> d in diags)
            {
                listing.Append((d.Item2 ? "E " : "W ") + source + "(" + d.Item1 + "): " + (d.Item2 ? "error: " : "warning: ") + d.Item3 + NL);
                //每条诊断也写到错误输出，格式同真实的编译器
                Console.Error.Write("\"" + source + "\", line " + d.Item1 + ": " + (d.Item2 ? "Error: " : "Warning: ") + d.Item3 + NL);
            }
            int errors = diags.Count(d => d.Item2);
            if (lst != null) File.WriteAllText(lst, listing.ToString());
            if (diags.Count > 0)
                Console.Error.Write("\"" + source + "\" - " + errors + " Error(s), " + (diags.Count - errors) + " Warning(s)." + NL);
            if (errors > 0) return 1;
            File.WriteAllBytes(obj, File.ReadAllBytes(source));
            return 0;
        }
        #endregion

        #region 链接和 hex
        /*LX51：objs TO abs ... PRINT(map)，objs 以逗号分隔，也可在 COMMON {...}、BANKn {...} 中*/
        private static int LinkC51(string[] args)
        {
            int to = Array.IndexOf(args, "TO");
            List<string> objs = args.Take(to).SelectMany(a => a.Split(','))
                .Select(a => a.Trim('{', '}', ' ')).Where(a => a != "" && !Regex.IsMatch(a, @"^(COMMON|BANK\d+)$")).ToList();
            Console.Write("LX51 LINKER/LOCATER STAND-IN" + NL);
            List<string> errors = new List<string>();
            byte[] image = Link(objs, Directive(string.Join(" ", args), "PRINT"), errors);
            foreach (string obj in errors)
                Console.Write("*** ERROR CANNOT READ OBJECT FILE: " + obj + NL);
            if (errors.Count == 0) File.WriteAllBytes(args[to + 1], image);
            Console.Write("Program Size: code=" + image.Length + NL);
            Console.Write("LX51 RUN COMPLETE.  0 WARNING(S),  " + errors.Count + " ERROR(S)" + NL);
            return errors.Count > 0 ? 2 : 0;
        }

        /*armlink：objs --scatter="sct" --list "map" -o "axf"*/
        private static int LinkArm(string[] args)
        {
            List<string> objs = new List<string>();
            string map = null, axf = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--list") map = args[++i];
                else if (args[i] == "-o") axf = args[++i];
                else if (args[i] == "--info") i++;
                else if (!args[i].StartsWith("-")) objs.Add(args[i]);
            }
            List<string> errors = new List<string>();
            string sct = Option(args, "--scatter=");
            if (!File.Exists(sct)) errors.Add("cannot open scatter description file " + sct);
            List<string> badObjs = new List<string>();
            byte[] image = Link(objs, map, badObjs);
            errors.AddRange(badObjs.Select(o => "cannot open object file " + o));
            foreach (string error in errors)
                Console.Error.Write("Error: " + error + NL);
            if (errors.Count == 0)
            {
                File.WriteAllBytes(axf, image);
                Console.Error.Write("Program Size: Code=" + image.Length + " RO-data=0 RW-data=0 ZI-data=0" + NL);
            }
            Console.Error.Write("Finished: 0 information, 0 warning and " + errors.Count + " error messages." + NL);
            return errors.Count > 0 ? 1 : 0;
        }

        /*依次拼接目标文件，写映射文件（每个目标文件和它的大小）；读不到的目标文件记入 errors*/
        private static byte[] Link(List<string> objs, string map, List<string> errors)
        {
            MemoryStream image = new MemoryStream();
            StringBuilder mapText = new StringBuilder();
            foreach (string obj in objs)
            {
                if (!File.Exists(obj))
                {
                    errors.Add(obj);
                    continue;
                }
                byte[] bytes = File.ReadAllBytes(obj);
                mapText.Append(string.Format("{0:X8}  {1,8}  {2}", image.Length, bytes.Length, obj) + NL);
                image.Write(bytes, 0, bytes.Length);
            }
            if (map != null && errors.Count == 0) File.WriteAllText(map, mapText.ToString());
            return image.ToArray();
        }

        /*Ohx51 / fromelf：输入文件的字节写成 Intel HEX*/
        private static int ToHex(string input, string hexFile, TextWriter errorOut, string errorText)
        {
            if (!File.Exists(input))
            {
                errorOut.Write(errorText + input + NL);
                return 1;
            }
            byte[] data = File.ReadAllBytes(input);
            StringBuilder hex = new StringBuilder();
            for (int addr = 0; addr < data.Length; addr += 16)
            {
                if (addr > 0 && addr % 0x10000 == 0)
                    hex.Append(HexRecord(0, 4, new[] { (byte)(addr >> 24), (byte)(addr >> 16) }));
                hex.Append(HexRecord(addr & 0xFFFF, 0, data.Skip(addr).Take(16).ToArray()));
            }
            hex.Append(HexRecord(0, 1, new byte[0]));
            File.WriteAllText(hexFile, hex.ToString());
            return 0;
        }

        private static string HexRecord(int addr, int type, byte[] data)
        {
            int sum = data.Length + (addr >> 8) + (addr & 0xFF) + type + data.Sum(b => b);
            return ":" + data.Length.ToString("X2") + addr.ToString("X4") + type.ToString("X2")
                + string.Concat(data.Select(b => b.ToString("X2"))) + ((-sum) & 0xFF).ToString("X2") + NL;
        }
        #endregion

        /*ipconfig：本机的真实地址*/
        private static int IpConfig()
        {
            // Real ipconfig names adapters by their type, leaves out the loopback interface, and
            // also prints masks and gateways. This stub calls every interface an Ethernet adapter
            // and lists only unicast addresses, loopback included. It labels every non-IPv4
            // address simply "IPv6 Address".
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                Console.Write(NL + "Ethernet adapter " + ni.Name + ":" + NL + NL);
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                {
                    string label = ua.Address.AddressFamily == AddressFamily.InterNetwork ? "IPv4 Address" : "IPv6 Address";
                    Console.Write("   " + label + ". . . . . . . . . . . : " + ua.Address + NL);
                }
            }
            return 0;
        }

        /*KEY(value) 的值，去掉引号*/
        private static string Directive(string all, string key)
        {
            Match m = Regex.Match(all, @"\b" + key + @"\(([^)]*)\)", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.Trim().Trim('"') : null;
        }

        /*--key=value 的值，去掉引号*/
        private static string Option(string[] args, string prefix)
        {
            string arg = args.FirstOrDefault(a => a.StartsWith(prefix));
            return arg == null ? null : arg.Substring(prefix.Length).Trim('"');
        }
    }
}
