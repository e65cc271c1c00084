/*
 * Cleans characters out of file names, picks file names not yet present on disk, and deletes files
 * without letting IO errors escape. The unique-name methods only read the directory and create
 * nothing. DeleteFiles hands each match to DeleteFileSafe and ignores its result.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Raltanex.Utils
{
    public class FileUtils
    {
        public static string ReplaceInvalidPathChars(string fileNameOrPath, char replacement, bool removeDot)
        {
            // Directory separators are among the invalid file-name characters, so separators in a
            // full path are replaced too.
            var invalidPathChars = Path.GetInvalidFileNameChars().ToList();
            invalidPathChars.AddRange(Path.GetInvalidPathChars());
            invalidPathChars = invalidPathChars.Distinct().ToList();

            StringBuilder result = new StringBuilder();
            foreach (var c in fileNameOrPath.ToCharArray())
            {
                // && binds tighter than ||, so dots are replaced only when removeDot is set.
                if (invalidPathChars.Contains(c) || removeDot && c == '.')
                    result.Append(replacement);
                else
                    result.Append(c);
            }
            return result.ToString();
        }

        public static string GetUniqueFileName(string fileFullPath)
        {
            var directory = Path.GetDirectoryName(fileFullPath);
            var fileNameNoExt = Path.GetFileNameWithoutExtension(fileFullPath);
            var extension = Path.GetExtension(fileFullPath);
            // Checks the path itself, then name(1) through name(14); when all exist it falls back
            // to a random positive number that is not checked against the disk.
            for (int i = 0; i < 15; i++)
            {
                if (File.Exists(fileFullPath) == false)
                    return fileFullPath;
                fileFullPath = Path.Combine(directory, String.Format("{0}({1}){2}", fileNameNoExt, i + 1, extension));
            }

            fileFullPath = String.Format("{0}({1}){2}", fileNameNoExt, Math.Abs(Guid.NewGuid().GetHashCode()), extension);
            return Path.Combine(directory, fileFullPath);
        }

        public static string GetUniqueFileNameWithoutExtension(string fileFullPath)
        {
            var directory = Path.GetDirectoryName(fileFullPath);
            var fileNameNoExt = Path.GetFileNameWithoutExtension(fileFullPath);
            var newFileName = fileNameNoExt;
            var extension = Path.GetExtension(fileFullPath);
            for (int i = 0; i < 15; i++)
            {
                // A name counts as taken when any file shares its base name, whatever the
                // extension, so an existing report.pdf turns report.txt into report(1).txt.
                if (Directory.GetFiles(directory, newFileName + ".*", SearchOption.TopDirectoryOnly).Count() == 0)
                    return Path.Combine(directory, newFileName + extension);
                newFileName = String.Format("{0}({1})", fileNameNoExt, i + 1);
            }

            newFileName = String.Format("{0}({1}){2}", fileNameNoExt, Math.Abs(Guid.NewGuid().GetHashCode()), extension);
            return Path.Combine(directory, newFileName);
        }

        public static void DeleteFiles(string directory, string searchPattern)
        {
            var files = Directory.GetFiles(directory, searchPattern);
            foreach (var file in files)
            {
                DeleteFileSafe(file);
            }
        }

        /// <summary>
        /// Attributes such as read-only are cleared first so deletion can go ahead, ignoring
        /// failure there; returns true only when Delete did not throw, and false for null, empty or
        /// missing names.
        /// </summary>
        public static bool DeleteFileSafe(string fileName)
        {
            if (!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                try
                {
                    File.SetAttributes(fileName, FileAttributes.Normal);
                }
                catch { }
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
