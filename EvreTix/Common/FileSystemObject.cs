/*
 * Wraps File.ReadAllText so that a missing file is read as empty content instead of throwing.
 */
using System.IO;

namespace EvreTix.Common
{
    public static class FileSystemObject
    {
        /// <summary>
        /// 读取文件内容，文件不存在时返回空串
        /// </summary>
        public static string ReadFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
