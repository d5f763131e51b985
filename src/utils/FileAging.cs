/*
 * Walks a folder tree recursively and deletes every file whose last write time is at least the
 * given number of seconds old. It also removes folders that are empty when visited.
 */
using System;
using System.IO;

namespace ObjServer.code.utils
{
    public class FileAging
    {
        /// <summary>
        /// 根据文件最后修改时间来删除陈旧的文件
        /// </summary>
        /// <param name="FileDepositPath">文件存放路径</param>
        /// <param name="fileDelectTime">设定文件删除时间</param>
        /// <param name="isRoot">是否为存放根目录，根目录本身不删除</param>
        public static void FileDelect(string FileDepositPath, double fileDelectTime, bool isRoot = true)
        {
            string[] folderArray = System.IO.Directory.GetDirectories(FileDepositPath);
            string[] fileArray = System.IO.Directory.GetFiles(FileDepositPath);
            int arrayLength = 0;
            // A folder below the root is removed only if it is already empty on entry. A folder
            // emptied during this pass stays until the next call. The root itself is kept.
            if (!isRoot && folderArray.Length == 0 && fileArray.Length == 0) Directory.Delete(FileDepositPath);

            if (folderArray != null && folderArray.Length > 0)
            {
                arrayLength = folderArray.Length;
                for (int i = 0; i < arrayLength; i++)
                {
                    FileDelect(folderArray[i], fileDelectTime, false);
                }
            }

            if (fileArray != null && fileArray.Length > 0)
            {
                arrayLength = fileArray.Length;
                for (int i = 0; i < fileArray.Length; i++)
                {
                    DateTime fileCreateTime = System.IO.Directory.GetLastWriteTime(fileArray[i]);
                    // fileDelectTime is in seconds. With 86400, a file last written 25 hours ago
                    // is deleted and one written 23 hours ago is kept.
                    if ((DateTime.Now - fileCreateTime).TotalSeconds >= fileDelectTime)
                    {
                        System.IO.File.Delete(fileArray[i]);
                    }
                }
            }
        }
    }
}
