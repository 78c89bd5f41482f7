using System;
using System.Text;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// 拼音帮助类. GB2312 level-1 characters (0xB0A1-0xD7F9) are ordered by pinyin, so the
    /// initial of such a character follows from the code range it falls in.
    /// </summary>
    public static class SpellHelper
    {
        /// <summary>First GB2312 code (hi * 256 + lo) of each initial; the level-1 block ends at 0xD7F9.</summary>
        private static readonly int[] areaStarts =
        {
            0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7,
            0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6,
            0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1
        };
        private const string initials = "abcdefghjklmnopqrstwxyz";
        private const int areaEnd = 0xD7F9;

        private static Encoding gb2312;

        /// <summary>
        /// 获取拼音首字母缩写 (lower case): "张三" gives "zs". Letters and digits are kept (letters
        /// lower-cased); other characters, and Chinese characters outside the level-1 block, are left out.
        /// </summary>
        public static string GetAbbreviation(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c < 0x80)
                {
                    if (char.IsLetterOrDigit(c))
                        sb.Append(char.ToLowerInvariant(c));
                    continue;
                }
                char initial = GetInitial(c);
                if (initial != '\0')
                    sb.Append(initial);
            }
            return sb.ToString();
        }

        private static char GetInitial(char c)
        {
            if (gb2312 == null)
                gb2312 = Encoding.GetEncoding("GB2312");
            byte[] bytes = gb2312.GetBytes(c.ToString());
            if (bytes.Length != 2)
                return '\0';
            int code = bytes[0] * 256 + bytes[1];
            if (code < areaStarts[0] || code > areaEnd)
                return '\0';
            for (int i = areaStarts.Length - 1; i >= 0; i--)
            {
                if (code >= areaStarts[i])
                    return initials[i];
            }
            return '\0';
        }
    }
}
