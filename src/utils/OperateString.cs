/*
 * Builds and parses the framed messages exchanged over the network, and converts objects to and
 * from JSON. A frame holds a three-byte start marker, a type byte, two length bytes, the UTF-8
 * text, two checksum bytes and a three-byte end marker. The text is a ';'-separated list of key or
 * key=value headers, then the separator "^&*&^", then the body. Sending runs splicing and then
 * getByte. On receipt, mergeArray gathers bytes and judgeMsgFull tests the tail. findFirstMsg cuts
 * one whole frame off a buffer, while partitionMsg strips the markers; its payloads are what
 * getDataType, getLength, getData and checkSum index into.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace ObjServer.code.utils
{
    public class OperateString
    {
        /// <summary>
        /// getByte places these values in the type byte of a frame, and getDataType reads them
        /// back.
        /// </summary>
        public static byte MSG = 0x00;
        public static byte JSON = 0x01;
        public static byte HeartBeat = 0x02;
        /// <summary>
        ///  清除字节数组尾端的空字符
        /// </summary>
        public static byte[] clearNull(byte[] byList)
        {
            // Strips trailing zero bytes and returns null for an empty or all-zero array. The
            // three-, two- and one-byte steps give the same result as stepping one at a time.
            // Example: {0x41,0,0,0,0} shrinks from 5 to 2 to 1 and returns {0x41}.
            int length = byList.Length;
            byte[] result = null;
            while (length > 0)
            {
                if (length > 2 && byList[length - 1] == '\0' && byList[length - 2] == '\0' && byList[length - 3] == '\0')
                {
                    length -= 3;
                }
                else if (length > 1 && byList[length - 1] == '\0' && byList[length - 2] == '\0')
                {
                    length -= 2;
                }
                else if (byList[length - 1] == '\0')
                {
                    length--;
                }
                else
                {
                    result = new byte[length];
                    System.Array.Copy(byList, 0, result, 0, length);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 寻找包指令的头和尾，用以分包
        /// </summary>
        /// <param name="b"></param>
        public static byte[] findFirstMsg(ref byte[] b)
        {
            // b is passed by ref. On success it is replaced by the bytes after the frame's end
            // marker, and any bytes before the start marker are dropped along with the frame. If
            // no complete frame is found, b is left unchanged and null is returned.
            byte[] newB = null;
            byte[] firstMsg = null;
            int begin = -1;
            int end = -1;

            for (int i = 0; i < b.Length; i++)
            {
                // Only the first start marker found is used, and i skips past the rest of that
                // marker.
                if (begin == -1 && b[i] == 0x94)
                {
                    if (i < b.Length - 2)
                    {
                        if (b[i + 1] == 0x23 && b[i + 2] == 0x8B)
                        {
                            begin = i;
                            i += 2;
                        }
                    }
                }
                if (end == -1 && b[i] == 0xFF)
                {
                    if (i < b.Length - 2)
                    {
                        if (b[i + 1] == 0x99 && b[i + 2] == 0x1A)
                        {
                            end = i = i + 2;
                        }
                    }
                }

                if (begin != -1 && end != -1)
                {
                    // An end marker that comes before the start marker clears only end. The scan
                    // then keeps the start and goes on looking for a later end.
                    if (begin >= end)
                    {
                        //此时这帧消息报文有错误  舍弃
                        end = -1;
                    }
                    else
                    {
                        // The returned frame keeps both markers. Example: a 20-byte buffer with a
                        // frame at 2..15 returns 14 bytes and leaves the 4 bytes 16..19 in b.
                        firstMsg = new byte[end - begin + 1];
                        newB = new byte[b.Length - end - 1];
                        System.Array.Copy(b, begin, firstMsg, 0, firstMsg.Length);
                        System.Array.Copy(b, end + 1, newB, 0, newB.Length);
                        b = newB;
                        break;
                    }
                }
            }
            return firstMsg;
        }

        /// <summary>
        /// 合并数组
        /// </summary>
        public static byte[] mergeArray(byte[] byte1, byte[] byte2)
        {
            byte[] result = new byte[byte1.Length + byte2.Length];
            System.Array.Copy(byte1, 0, result, 0, byte1.Length);
            System.Array.Copy(byte2, 0, result, byte1.Length, byte2.Length);
            return result;
        }

        /// <summary>
        /// 判断此帧消息报文是否接收完整
        /// </summary>
        public static bool judgeMsgFull(byte[] b)
        {
            // Only the last three bytes are checked, so a buffer holding several frames reports
            // full once the last one has ended.
            int length = b.Length;
            if (length > 2 && b[length - 1] == 0x1A && b[length - 2] == 0x99 && b[length - 3] == 0xFF)
                return true;
            return false;
        }

        /// <summary>
        /// 把多个消息包分割开
        /// </summary>
        public static List<byte[]> partitionMsg(byte[] b)
        {
            // Returns the payload of every frame with the markers removed: type byte, two length
            // bytes, text and two checksum bytes. Bytes between frames are skipped.
            List<byte> listByte = new List<byte>(b);
            List<byte[]> result = new List<byte[]>();
            int i = 0;
            while (i < listByte.Count - 2)
            {
                if (listByte[i] == 0x94 && listByte[i + 1] == 0x23 && listByte[i + 2] == 0x8B)
                {
                    int end = 0;
                    int begin = i + 3;
                    i += 3;
                    while (i < listByte.Count - 2)
                    {
                        if (listByte[i] == 0xFF && listByte[i + 1] == 0x99 && listByte[i + 2] == 0x1A)
                        {
                            // end is the last payload index, just before the end marker. i lands
                            // on the marker's last byte, and the outer i++ moves past it.
                            end = i - 1;
                            i += 2;
                            break;
                        }
                        i++;
                    }

                    byte[] aby = new byte[end - begin + 1];
                    listByte.CopyTo(begin, aby, 0, aby.Length);
                    result.Add(aby);
                }
                i++;
            }
            return result;
        }

        /// <summary>
        /// Reads a payload's length bytes as high*255+low, the inverse of getByte's split: bytes 1
        /// and 45 give 300.
        /// </summary>
        public static int getLength(byte[] bytes)
        {
            return bytes[1] * 0xFF + bytes[2];
        }

        public static int checkSum(byte[] bytes)
        {
            // Combines the last two payload bytes in the same base-255 way.
            return bytes[bytes.Length - 2] * 0xFF + bytes[bytes.Length - 1];
        }

        public static byte getDataType(byte[] bytes)
        {
            return bytes[0];
        }

        public static string getData(byte[] bytes)
        {
            // The text lies between the three leading bytes (type and length) and the two trailing
            // checksum bytes, and index Length-3 is its last byte. Example: a 10-byte payload
            // yields bytes 3..7.
            int start = 3;
            int end = bytes.Length - 3;
            byte[] resultByte = new byte[end - start + 1];
            System.Array.Copy(bytes, start, resultByte, 0, resultByte.Length);
            return (System.Text.Encoding.UTF8.GetString(resultByte));
        }

        /// <summary>
        /// 从原始字符串中获取协议头键值对
        /// </summary>
        /// <param name="s">原始字符串</param>
        
        public static Dictionary<string, string> getHeads(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The header part ends at the separator "^&*&^"; a single '^', '&' or '*' stays in a
            // value. Example: "a=1;b^&*&^body" gives {a: "1", b: null}.
            string head = s.Split(new[] { "^&*&^" }, System.StringSplitOptions.None)[0];
            List<string> list = new List<string>(head.Split(';'));
            foreach (string item in list)
            {
                if (string.IsNullOrEmpty(item)) continue;
                // A value that contains '=' keeps only the part before its second '='. A repeated
                // key makes Dictionary.Add throw.
                string[] kv = item.Split('=');
                if (kv.Length > 1)
                {
                    dic.Add(kv[0], kv[1]);
                }
                else
                {
                    dic.Add(item, null);
                }
            }

            return dic;
        }


        /// <summary>
        /// 从原始字符串中获取消息体
        /// </summary>
        /// <param name="s">原始字符串</param>
        public static string getMag(string s)
        {
            // If the separator is missing, IndexOf gives -1 and the first four characters are
            // dropped.
            return s.Substring(s.IndexOf("^&*&^") + "^&*&^".Length);
        }


        /// <summary>
        /// Headers are written as key=value, or as the key alone for a null value, joined by ';'.
        /// The separator and msg follow, and getByte frames the text. Null or empty heads give
        /// no header text.
        /// </summary>
        public static byte[] splicing(Dictionary<string, string> heads, string msg, byte type)
        {
            StringBuilder sb = new StringBuilder();
            if (!(null == heads))
            {
                foreach (KeyValuePair<string, string> head in heads)
                {
                    if (!(null == head.Value))
                    {
                        sb.Append(head.Key + "=" + head.Value + ";");
                    }
                    else
                    {
                        sb.Append(head.Key + ";");
                    }

                }
                if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
            }
            sb.Append("^&*&^" + msg);

            return getByte(sb.ToString(), type);
        }

        /// <summary>
        /// 报文拼接
        /// </summary>
        public static byte[] getByte(string msg, byte type)
        {
            // The frame size is 11 fixed bytes plus the UTF-8 byte count: three start, one type,
            // two length, two checksum and three end bytes.
            int length = Encoding.UTF8.GetByteCount(msg);
            byte[] bs = new byte[11 + length];
            bs[0] = 0x94;                               //帧头
            bs[1] = 0x23;
            bs[2] = 0x8B;
            bs[3] = type;                       //类型      
            // The length bytes are the quotient and remainder by 255 of the character count. "abc"
            // gives 0 and 3, and 300 characters give 1 and 45.
            int length_all = (msg.Length);       //短文本的长度
            bs[4] = (byte)(length_all / (0xFF));      //长度
            bs[5] = (byte)(length_all % (0xFF));       //长度


            byte[] bData = Encoding.UTF8.GetBytes(msg);//将数据转化为UTF-8编码的字节数组 
            System.Array.ConstrainedCopy(bData, 0, bs, 6, bData.Length);

            // The checksum field holds the length plus 6, split the same way, so "abc" gives 0 and
            // 9. It is not computed from the data bytes.
            bs[6 + bData.Length] = (byte)((length_all + 6) / (0xFF));    //校验和
            bs[7 + bData.Length] = (byte)((length_all + 6) % (0xFF));
            bs[8 + bData.Length] = 0xFF;                //帧尾
            bs[9 + bData.Length] = 0x99;
            bs[10 + bData.Length] = 0x1A;
            return bs;
        }




        public static string ObjectToJson(object jsonObject)
        {
            JsonSerializerSettings jsetting = new JsonSerializerSettings();
            DefaultContractResolver contractResolver = new DefaultContractResolver();
            // Adding NonPublic makes the serializer also write non-public instance members, not
            // only public ones.
            contractResolver.DefaultMembersSearchFlags |= System.Reflection.BindingFlags.NonPublic;
            jsetting.ContractResolver = contractResolver;
            return JsonConvert.SerializeObject(jsonObject, jsetting);
        }

        public static T JsonToObject<T>(string json)
        {
            // 使用 带参数的方法  API
            // 参数1：要转换成对象的 json 字符
            // 参数2：要转换成对象的 类

            //将文本反序列化成对象，使用 第三方框架提供的  反序列化方法
            return JsonConvert.DeserializeObject<T>(json);
        }


    }
}
