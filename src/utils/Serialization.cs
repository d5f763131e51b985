/*
 * Saves and loads objects with BinaryFormatter, and reads and writes whole text files; each call
 * opens and closes its own file. Most failures are swallowed: writes quietly do nothing, and reads
 * return null or an empty string. Callers therefore cannot tell a missing file from a failed one.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObjServer.code.utils
{
    public class Serialization
    {
        /// <summary>
        /// 将对象序列化到文件中
        /// </summary>
        public static void classToFile(string filePath, Object userConfig)
        {
            try
            {
                // An empty path does nothing. The object is serialized in memory first, so if
                // serialization fails the error is ignored and the file keeps its old content.
                if (string.IsNullOrEmpty(filePath)) return;
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(ms, userConfig);
                    File.WriteAllBytes(filePath, ms.ToArray());
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 从文件中读取序列化的对象
        /// </summary>
        public static Object fileToClass(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return null;
            if (!File.Exists(filePath))
            {
                // A missing file is created empty and null is returned, so the next call finds an
                // empty file and also returns null.
                File.Create(filePath).Close();
                return null;
            }
            using (FileStream fs = File.Open(filePath, FileMode.Open))
            {
                // An empty file returns null before any deserializing.
                if (fs.Length == 0) return null;
                BinaryFormatter bf = new BinaryFormatter();
                try
                {
                    return bf.Deserialize(fs);
                }
                catch(Exception)
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// 将字符串写入文件 （日志）
        /// </summary>
        public static void writeFile(string filePath, string str)
        {
            FileStream fsWrite = null;
            StreamWriter swWrite = null;
            try
            {
                using (fsWrite = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    using (swWrite = new StreamWriter(fsWrite))
                    {
                        // Truncating after opening with OpenOrCreate makes the write replace the
                        // old content, not just overwrite its start.
                        fsWrite.SetLength(0);
                        swWrite.Write(str);
                    }
                }
            }
            catch (Exception)
            {
                // The using blocks have already disposed the streams, and the failure is not
                // reported to the caller.
                if (null != swWrite) swWrite.Close();
                if (null != fsWrite) fsWrite.Close();
            }
        }



        /// <summary>
        /// 从文件中读取字符串
        /// </summary>
        public static String readFile(string filePath)
        {
            String str = "";
            FileStream fsRead = null;
            StreamReader srRead = null;
            try
            {
                using (fsRead = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (srRead = new StreamReader(fsRead))
                    {
                        // The whole file is read at once. On any failure, such as a missing file,
                        // "" is returned.
                        return (str = srRead.ReadToEnd());
                    }
                }
            }
            catch (Exception)
            {
                if (null != srRead) srRead.Close();
                if (null != fsRead) fsRead.Close();
            }
            return str;
        }
    }
}
