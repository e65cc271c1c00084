/*
 * Converts FLAC files to and from a temporary WAV by running flac.exe from the application folder
 * as a hidden child process and waiting for it to end. ToTempWav decodes into the temp file named
 * by the base class, and reuses that file when the base class reports it as existing. FromTempWav
 * encodes a temp WAV and then deletes it. A nonzero exit code from flac.exe becomes an
 * IOException.
 */
using System;
using System.IO;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.MediaLib.FLAC;
using Raltanex.Utils;
using System.Threading;
using System.Diagnostics;
using Ripper;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class FlacTemWavManager : BaseTempWavManager, ITempWavManager
    {
        /// <summary>
        /// Passed to flac.exe as its compression level; the trailing space only adds extra spacing
        /// to the argument string.
        /// </summary>
        public const string ENCODE_QUALITY = "-5 ";

        public Tuple<string, string> SupportedFormat
        {
            get { return new Tuple<string, string>("flac", "Free Lossless Audio Codec (.flac)"); }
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

            // CreateNoWindow only takes effect because UseShellExecute is false.
            Process proc = new Process();
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.CreateNoWindow = true;            
            proc.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\flac.exe";            
            // Paths are quoted so that spaces survive. WaitForExit blocks until flac.exe ends; on a
            // failure the partial temp WAV is deleted so that it is never reused as complete.
            proc.StartInfo.Arguments = String.Format("-d \"{0}\" -o \"{1}\"", sourceFileName, tempInfo.TempFileName);
            proc.Start();
            proc.WaitForExit();
            if (proc.ExitCode != 0)
            {
                FileUtils.DeleteFileSafe(tempInfo.TempFileName);
                throw new IOException(String.Format("flac.exe could not decode {0} (exit code {1}).", sourceFileName, proc.ExitCode));
            }

            return tempInfo.TempFileName;
        }




        public void FromTempWav(string tempWavFileName)
        {
            Thread.Sleep(100);

            Process proc = new Process();
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\flac.exe";
            // With no -o option, flac writes its output next to the input file, with the extension
            // replaced by .flac.
            proc.StartInfo.Arguments = String.Format("{0} \"{1}\"", ENCODE_QUALITY,tempWavFileName);
            proc.Start();
            // There is no timeout, so a flac.exe that never exits blocks the calling thread
            // indefinitely.
            proc.WaitForExit();
            // A failed encode, e.g. when the .flac already exists, keeps the temp WAV.
            if (proc.ExitCode != 0)
                throw new IOException(String.Format("flac.exe could not encode {0} (exit code {1}).", tempWavFileName, proc.ExitCode));

            // Reached only after a successful encode.
            FileUtils.DeleteFileSafe(tempWavFileName);
        }

        public System.IO.Stream ToTempStream(string sourceFileName, CdReadProgressEventHandler progressHandler)
        {
            throw new NotImplementedException();
        }
    }
}
