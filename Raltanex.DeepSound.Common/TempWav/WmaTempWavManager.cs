using Raltanex.MediaLib.Wave;
using Raltanex.MediaLib.WMF;
using System;
using System.IO;
using Raltanex.Utils;
using Ripper;

namespace Raltanex.DeepSound.Common.TempWav
{
    /// <summary>
    /// Decode only. CanWrite is false, so WMA never appears among output formats, and FromTempWav
    /// throws.
    /// </summary>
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
            // A temp WAV already made for this source is reused.
            if (tempInfo.FileExists)
                return tempInfo.TempFileName;
            using (WMAFileReader reader = new WMAFileReader(sourceFileName))
            {
                byte[] buffer = new byte[1024 * 100];
                // FileMode.Create overwrites any file already at the temp path.
                try
                {
                    using (FileStream outStream = new FileStream(tempInfo.TempFileName, FileMode.Create))
                    {
                        using (WaveWriter writer = new WaveWriter(outStream, reader.Format))
                        {
                            int readed = 0;
                            while ((readed = reader.Read(buffer, 0, buffer.Length)) != 0)
                                writer.Write(buffer, 0, readed);
                        }
                    }
                }
                catch
                {
                    // A partly written temp WAV would be reused later as a complete one.
                    FileUtils.DeleteFileSafe(tempInfo.TempFileName);
                    throw;
                }
            }
            return tempInfo.TempFileName;
        }

        public void FromTempWav(string tempWavFileName)
        {
            throw new NotImplementedException();
        }
        
        public System.IO.Stream ToTempStream(string sourceFileName, CdReadProgressEventHandler progressHandler)
        {
            throw new NotImplementedException();
        }
    }
}
