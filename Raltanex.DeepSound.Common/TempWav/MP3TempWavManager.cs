/*
 * Decodes MP3 files into a temporary WAV through Mp3FileReader, and reuses a temp file the base
 * class reports as existing. Writing MP3 is not offered: CanWrite is false and FromTempWav does
 * nothing.
 */
using Raltanex.MediaLib.MP3;
using Raltanex.MediaLib.Wave;
using System;
using System.IO;
using Ripper;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class MP3TempWavManager : BaseTempWavManager, ITempWavManager
    {
        public Tuple<string, string> SupportedFormat
        {
            get { return new Tuple<string, string>("mp3", "MPEG audio layer-3 (.mp3)"); }
        }

        public bool CanWrite
        {
            get { return false; }
        }

        public bool ShowProgress
        {
            get { return true; }
        }
        
        public string ToTempWav(string sourceFileName)
        {
            TempFileInfo tempInfo = GetTempWav(sourceFileName);
            if (tempInfo.FileExists)
                return tempInfo.TempFileName;
            using (Mp3FileReader reader = new Mp3FileReader(sourceFileName))
            {
                // This is a fixed 102,400-byte buffer, not sized from the stream's BlockAlign as
                // in the APE manager.
                byte[] buffer = new byte[1024 * 100];
                WriteTempWav(reader, tempInfo.TempFileName, buffer);
            }
            return tempInfo.TempFileName;
        }

        /// <summary>
        /// A no-op: the temp WAV is neither encoded nor deleted.
        /// </summary>
        public void FromTempWav(string tempWavFileName)
        {
        }

        public System.IO.Stream ToTempStream(string sourceFileName, CdReadProgressEventHandler progressHandler)
        {
            throw new NotImplementedException();
        }
    }
}
