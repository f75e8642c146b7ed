using System.IO;

namespace GameCore
{
    /// <summary>
    /// File access: raw files shipped with the game (read-only path) and files in the writable path.
    /// </summary>
    public static class CFileManager
    {
        public static byte[] ReadRawFile(string relativePath)
        {
            string path = GameUtility.ReadonlyPath + relativePath;
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static bool IsFileExist(string path)
        {
            return File.Exists(path);
        }

        public static byte[] ReadFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
