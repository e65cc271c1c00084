/*
 * Result of GetTempWav: the temp file path, and whether that file existed when the call was made.
 */
using System.Windows;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class TempFileInfo
    {
        public string TempFileName { get; set; }
        public bool FileExists { get; set; }
    }
}
