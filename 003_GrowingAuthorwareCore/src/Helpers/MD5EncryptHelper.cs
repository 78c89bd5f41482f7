/*
 * Hashes UTF-8 text or a file's bytes with MD5 and renders the 16-byte digest as lower-case hex;
 * Encry is the same text hash under another name, and every path ends in ToHex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// MD5加密帮助类; all results are 32 lower-case hex characters.
    /// </summary>
    public static class MD5EncryptHelper
    {
        /// <summary>
        /// 字符串(UTF-8)的MD5
        /// </summary>
        public static string GetMD5HashFromStr(string str)
        {
            using (var md5 = MD5.Create())
            {
                // A null string is hashed as empty, so null and "" give the same digest.
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(str ?? string.Empty)));
            }
        }

        /// <summary>
        /// 文件内容的MD5
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(fileName))
            {
                return ToHex(md5.ComputeHash(stream));
            }
        }

        /// <summary>
        /// 加密 (password hash sent to the server)
        /// </summary>
        public static string Encry(string str)
        {
            return GetMD5HashFromStr(str);
        }

        private static string ToHex(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                // "x2" writes each byte as two lower-case hex digits with a leading zero, e.g.
                // 0x0A gives "0a", so 16 bytes give 32 characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
