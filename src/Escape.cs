/*
 * escape turns each character into itself, %XX or %uXXXX, and unescape reads those forms back one
 * character at a time, so text escaped here comes back unchanged; unescape also copies any '%'
 * that does not begin a readable sequence as it stands.
 */
using System;
using System.Globalization;
using System.Text;

namespace AppMarket
{
    /// <summary>
    /// 评论文字在查询串里的编码，同 JavaScript 的 escape/unescape：
    /// 字母数字和 @*_+-./ 不变，其他 256 以下的字符写成 %XX，其余写成 %uXXXX
    /// </summary>
    public class Escape
    {
        private const string Unreserved = "@*_+-./";

        public string escape(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                // The c < 128 test keeps non-ASCII letters out of the plain set: 'é' (0xE9)
                // becomes %E9 and '中' (0x4E2D) becomes %u4E2D.
                if ((c < 128 && char.IsLetterOrDigit(c)) || Unreserved.IndexOf(c) >= 0)
                {
                    sb.Append(c);
                }
                else if (c < 256)
                {
                    sb.Append('%').Append(((int)c).ToString("X2"));
                }
                else
                {
                    sb.Append("%u").Append(((int)c).ToString("X4"));
                }
            }
            return sb.ToString();
        }

        public string unescape(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                int code;
                // i + 5 < Length makes sure the four hex digits at i+2..i+5 exist: for "%u4E2D" at
                // i = 0, 5 < 6 holds, and i += 5 with the loop's i++ then skips all six
                // characters.
                if (text[i] == '%' && i + 5 < text.Length && text[i + 1] == 'u'
                    && int.TryParse(text.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                {
                    sb.Append((char)code);
                    i += 5;
                }
                else if (text[i] == '%' && i + 2 < text.Length
                    && int.TryParse(text.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                {
                    sb.Append((char)code);
                    i += 2;
                }
                else
                {
                    // A '%' with too few or non-hex characters after it, as in "100%", is kept
                    // literally.
                    sb.Append(text[i]);
                }
            }
            return sb.ToString();
        }
    }
}
