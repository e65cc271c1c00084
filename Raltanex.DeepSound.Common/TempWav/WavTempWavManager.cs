/*
 * Treats WAV input as already usable. ToTempWav returns the source path itself, so no copy is made
 * and anything written to that path changes the original file. FromTempWav and RemoveTempWav do
 * nothing, and ShowProgress is false.
 */
using Raltanex.MediaLib.APE;
using System;
using System.IO;
using Ripper;

namespace Raltanex.DeepSound.Common.TempWav
{
    /// <summary>
    /// Implements the interface directly, without BaseTempWavManager's temp-file helpers.
    /// </summary>
    public class WavTempWavManager : ITempWavManager
    {

        public Tuple<string, string> SupportedFormat
        {
            get { return new Tuple<string, string>("wav", "Waveform Audio File Format (.wav)"); }
        }       

        public bool CanWrite
        {
            get { return true; }
        }

        public bool ShowProgress
        {
            get { return false; }
        }

        public string ToTempWav(string sourceFileName)
        {
            return sourceFileName;
        }

        public void FromTempWav(string tempWavFileName)
        {
            
        }

        public void RemoveTempWav(string fullPath)
        {
            
        }

        public System.IO.Stream ToTempStream(string sourceFileName, CdReadProgressEventHandler progressHandler)
        {
            throw new NotImplementedException();
        }
    }
}
