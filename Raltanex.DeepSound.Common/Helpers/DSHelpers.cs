/*
 * Resolves the DeepSound working folder under the user's Personal folder and its TEMP subfolder,
 * creating each one when it is missing. It also maps a source path to a fixed temp file name in
 * TEMP by hashing the path, so the same path string always maps to the same file.
 */
using Raltanex.Utils;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Raltanex.DeepSound.Common.Helpers
{
    public class DSHelpers
    {
        public static string GetDeepSoundFolder()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DeepSound");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetTempFolder()
        {
            // Directory.CreateDirectory also creates missing parents, so this works even if
            // DeepSound does not exist yet.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DeepSound", "TEMP");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetTempFileHash(string fullFilePath)
        {
            // The SHA-1 hash is taken over the path as given, so paths that differ only in letter
            // case get different temp files.
            string tempName = ArrayTools.ByteArrayToHexaString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(fullFilePath)));
            return Path.Combine(GetTempFolder(), tempName + ".tmp");
        }
    }
}
