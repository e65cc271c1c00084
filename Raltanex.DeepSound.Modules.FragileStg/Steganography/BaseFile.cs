using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Raltanex.DeepSound.Steganography.Fragile
{
    /// <summary>
    /// The carrier: the 16-bit WAV it is read from and the secret files to hide in it.
    /// </summary>
    public class BaseFile
    {
        public BaseFile(string wavFileName)
        {
            WavFileName = wavFileName;
        }

        public string WavFileName { get; private set; }

        public List<string> InnerFiles { get; } = new List<string>();

        public long InnerFilesSize => InnerFiles.Sum(file => new FileInfo(file).Length);
    }
}
