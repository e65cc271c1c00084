/*
 * Converts Monkey's Audio files to and from a temporary WAV. ToTempWav decodes an .ape through
 * APEReader into the temp file named by the base class, and reuses that file without decoding when
 * the base class reports it as existing. FromTempWav encodes a temp WAV back to .ape beside it and
 * then deletes the WAV.
 */
using Raltanex.MediaLib.APE;
using System;
using System.IO;
using Raltanex.MediaLib.Wave;
using Ripper;
using Raltanex.Utils;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class ApeTempWavManager : BaseTempWavManager, ITempWavManager
    {
        public Tuple<string, string> SupportedFormat
        {
            get { return new Tuple<string, string>("ape", "Monkey's Audio (.ape)"); }
        }

        public bool CanWrite
        {
            get { return true; }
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
            using (APEReader reader = new APEReader(sourceFileName))
            {
                // The buffer holds a whole number of sample frames: with 16-bit stereo, BlockAlign
                // is 4, so the buffer is 4096 bytes.
                byte[] buffer = new byte[reader.Format.BlockAlign * 1024];
                WriteTempWav(reader, tempInfo.TempFileName, buffer);
            }
            return tempInfo.TempFileName;
        }

        public void FromTempWav(string tempWavFileName)
        {
            // Only the extension changes, so the output lands in the temp WAV's folder: "a.tmp"
            // becomes "a.ape".
            string newFile = System.IO.Path.ChangeExtension(tempWavFileName, ".ape");
            using (WaveReader reader = new WaveReader(tempWavFileName))
            {
                using (APEWriter writer = new APEWriter(reader.Format, newFile, (int)reader.Length))
                {
                    byte[] buffer = new byte[reader.Format.BlockAlign * 1024];
                    int readed = 0;
                    while ((readed = reader.Read(buffer, 0, buffer.Length)) > 0)
                        writer.Write(buffer, 0, readed);
                }
            }
            // Runs only after the reader and writer are disposed, so the file is no longer open;
            // an exception during encoding skips the delete.
            FileUtils.DeleteFileSafe(tempWavFileName);
        }
        
        public System.IO.Stream ToTempStream(string sourceFileName, CdReadProgressEventHandler progressHandler)
        {
            throw new NotImplementedException();
        }
    }
}
