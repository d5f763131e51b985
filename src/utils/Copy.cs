/*
 * Copies files from one folder into another, non-recursively and overwriting. It can keep only the
 * files whose base name or extension contains a given text, or only the files that do not. It also
 * lists the files in a folder that have one exact extension. Both copy methods share the same
 * three-way choice, driven by the filter text and the flag b. GetFileNameByExtensionName takes the
 * first entry from GetFileNamesByExtensionName.
 */
using System;
using System.Collections;
using System.IO;

namespace ObjServer.code.utils
{
    class Copy
    {
        /// <summary>
        /// With fileName set and b true, only files whose name without extension contains fileName
        /// are copied. With fileName set and b false, only those that do not contain it are copied.
        /// With fileName null or empty, every file is copied whatever b is. Example: fileName
        /// "test" with b true copies "unittest.cs" but not "main.cs"; with b false the result is
        /// reversed.
        /// </summary>
        public static void CopyDirectoryByFileName(string sourceFilePath, string destinationFilePath, string fileName, bool b)
        {
            //筛选出符合要求的文件
            string sourceFile = "";
            string reallyName = "";
            string filterName = "";

            //如果文件目录不存在，则创建相应的文件路径
            Directory.CreateDirectory(destinationFilePath);

            //获取所有的文件名称
            string[] allFiles = Directory.GetFiles(sourceFilePath);
            // Only the top level of sourceFilePath is read, so subfolders are never copied. An
            // existing file of the same name in the destination is overwritten.
            foreach (string files in allFiles)
            {
                reallyName = Path.GetFileName(files);
                filterName = Path.GetFileNameWithoutExtension(files);
                // This condition holds only when fileName is non-empty and b is true.
                if (!(string.IsNullOrEmpty(fileName) || b == false))
                {
                    if (filterName.Contains(fileName))
                    {
                        sourceFile = destinationFilePath + "\\" + reallyName;
                        File.Copy(files, sourceFile, true);
                    }

                }
                else if (!string.IsNullOrEmpty(fileName))
                {
                    if (!filterName.Contains(fileName))
                    {
                        sourceFile = destinationFilePath + "\\" + reallyName;
                        File.Copy(files, sourceFile, true);
                    }
                }
                else
                {
                    sourceFile = destinationFilePath + "\\" + reallyName;
                    File.Copy(files, sourceFile, true);
                }
            }
        }
        /// <summary>
        /// Makes the same three-way choice as CopyDirectoryByFileName, but tests the extension,
        /// which Path.GetExtension returns with its leading dot. Contains is a case-sensitive
        /// substring test, so ".c" also matches ".cpp" and ".cs", and so does "c".
        /// </summary>
        public static void CopyDirectoryByFileExtensionName(string sourceFilePath, string destinationFilePath, string fileExtensionName, bool b)
        {
            //筛选出符合要求的文件
            string sourceFile = "";//目标路径
            string reallyName = "";//真实文件名称
            string filterName = "";//要过滤的文件扩展名

            //如果目标文件目录不存在，则创建相应的文件路径
            Directory.CreateDirectory(destinationFilePath);

            //获取所有的文件名称
            string[] allFiles = Directory.GetFiles(sourceFilePath);
            foreach (string files in allFiles)
            {
                reallyName = Path.GetFileName(files);
                filterName = Path.GetExtension(files);
                if (!(string.IsNullOrEmpty(fileExtensionName) || b == false))
                {
                    if (filterName.Contains(fileExtensionName))
                    {
                        sourceFile = destinationFilePath + "\\" + reallyName;
                        File.Copy(files, sourceFile, true);
                    }

                }
                else if (!string.IsNullOrEmpty(fileExtensionName))
                {
                    if (!filterName.Contains(fileExtensionName))
                    {
                        sourceFile = destinationFilePath + "\\" + reallyName;
                        File.Copy(files, sourceFile, true);
                    }
                }
                else
                {
                    sourceFile = destinationFilePath + "\\" + reallyName;
                    File.Copy(files, sourceFile, true);
                }
            }
        }

        /// <summary>
        /// 获取制定目录下 指定扩展名 的第一个文件名称
        /// </summary>
        /// <param name="extensionName">文件的扩展名</param>
        /// <param name="b">true 带有扩展名  false 不带有扩展名</param>
        public static string GetFileNameByExtensionName(string sourceFilePath,string extensionName,bool b)
        {
            // Takes only the first match, in the order Directory.GetFiles returns. Null comes back
            // both for an empty extension and when nothing matches.
            string[] strs = GetFileNamesByExtensionName(sourceFilePath, extensionName, b);
            if (strs != null && strs.Length > 0)
                return strs[0];
            return null;
        }

        /// <summary>
        /// 获取制定目录下 指定扩展名 文件名称
        /// </summary>
        /// <param name="b">true 带有扩展名  false 不带有扩展名</param>
        public static string[] GetFileNamesByExtensionName(string sourceFilePath, string extensionName, bool b)
        {
            // An empty extension gives null rather than an empty array, so callers must handle
            // both results.
            if (string.IsNullOrEmpty(extensionName)) return null;
            string sExtensionName = "";//实际文件扩展名
            ArrayList tFileName = new ArrayList();
            string[] allFiles = Directory.GetFiles(sourceFilePath);
            foreach (string files in allFiles)
            {
                sExtensionName = Path.GetExtension(files);
                // The comparison is exact and case-sensitive against the dotted extension. ".pdf"
                // matches "a.pdf", while "pdf" or ".PDF" never does.
                if (extensionName.Equals(sExtensionName))
                {
                    if (b == true)
                        tFileName.Add(Path.GetFileName(files));
                    else
                        tFileName.Add(Path.GetFileNameWithoutExtension(files));
                }
            }
            return (string[])tFileName.ToArray(typeof(string));
        }
    }
}
