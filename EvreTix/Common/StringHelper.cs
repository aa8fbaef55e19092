/*
 * Hashes the UTF-8 bytes of a string with MD5 and writes the 16-byte digest as 32 lowercase hex
 * digits, the form CheckLogin compares with UserPwd.
 */
using System;
using System.Text;

namespace EvreTix.Common
{
    public static class StringHelper
    {
        /// <summary>
        /// UTF-8 文本的 MD5，小写十六进制
        /// </summary>
        public static string MD5(string str)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // BitConverter gives pairs such as "AB-CD", and removing dashes and lowercasing
                // turns that into "abcd".
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(str))).Replace("-", "").ToLower();
            }
        }
    }
}
