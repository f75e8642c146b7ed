// Stand-in for UnityEngine.SystemInfo (Unity engine): a standalone device whose id is stable per machine.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_Id;

        // A hex SHA-1 of the machine name, 40 characters like Unity's.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null) s_Id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
                return s_Id;
            }
        }

        public static string deviceModel { get { return "Standalone"; } }
    }
}
