/*
 * Decodes WMA files through WMAFileReader into a temporary WAV, and reuses a temp file the base
 * class reports as existing. Writing is unsupported: CanWrite is false, so the factory leaves WMA
 * out of its output formats, and FromTempWav throws.
 */
using Raltanex.MediaLib.Wave;
using Raltanex.MediaLib.WMF;
using System;
using System.IO;
using Raltanex.Utils;
using Ripper;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class WmaTempWavManager : BaseTempWavManager, ITempWavManager
    {
        public Tuple<string, string> SupportedFormat
        {
            get { return new Tuple<string, string>("wma", "Windows media audio lossless(.wma)"); }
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
            using (WMAFileReader reader = new WMAFileReader(sourceFileName))
            {
                // A fixed 102,400-byte copy buffer, the same size the MP3 manager uses.
                byte[] buffer = new byte[1024 * 100];
                WriteTempWav(reader, tempInfo.TempFileName, buffer);
            }
            return tempInfo.TempFileName;
        }

        public void FromTempWav(string tempWavFileName)
        {
            // Throws on every call, which matches CanWrite being false.
            throw new NotImplementedException();
        }
        
        public System.IO.Stream ToTempStream(string sourceFileName, CdReadProgressEventHandler progressHandler)
        {
            throw new NotImplementedException();
        }
    }
}
