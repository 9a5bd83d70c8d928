using System;
using System.Text;

namespace Eclipse_Developer.Helpers
{
    public abstract class ExtraFunctions
    {
        /// <summary>
        /// Two upper-case hex digits a byte, with no separator.
        /// </summary>
        public static string BytesToHexString(byte[] data)
        {
            StringBuilder hex = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                hex.Append(b.ToString("X2"));
            return hex.ToString();
        }
        /// <summary>
        /// Reverses a string, which turns a stored class code such as "ihev" into "vehi".
        /// </summary>
        public static string StrReverse(string str)
        {
            char[] chars = str.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }
}
