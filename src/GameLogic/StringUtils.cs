using System;
using System.Text;

namespace GameLogic
{
    /// <summary>
    /// The save data's own encoding, kept in PlayerPrefs and in the cloud: a plain reversible pair.
    /// </summary>
    public static class StringUtils
    {
        public static string Encrypt(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string Decrypt(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
