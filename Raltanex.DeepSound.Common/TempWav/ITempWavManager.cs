using System;
using System.IO;
using Ripper;

namespace Raltanex.DeepSound.Common.TempWav
{
    /// <summary>
    /// Converts one audio format to and from a temporary WAV.
    /// </summary>
    public interface ITempWavManager
    {
        Tuple<string, string> SupportedFormat { get; }
        bool CanWrite { get; }
        bool ShowProgress { get; }

        string ToTempWav(string sourceFileName);
        void FromTempWav(string tempWavFileName);
        void RemoveTempWav(string fullPath);
        Stream ToTempStream(string sourceFileName, CdReadProgressEventHandler progressHandler);
    }
}
