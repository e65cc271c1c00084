/*
 * Maps an audio file to a stream that decodes it or encodes into it, choosing the class with
 * AudioType.FromFile on the file name. Compressing (writing) covers APE, FLAC, WAV and MP3;
 * decompressing (reading) adds WMA and CDA. A writer takes the WaveStream being converted so it
 * can copy that stream's format.
 */
using Raltanex.MediaLib.FLAC;
using Raltanex.MediaLib.MP3;
using Raltanex.MediaLib.MP3Lame;
using Raltanex.MediaLib.WMF;
using System.Collections.Generic;
using System.IO;
using Raltanex.MediaLib.Wave;
using Raltanex.MediaLib.APE;
using Raltanex.MediaLib.CDA;

namespace Raltanex.DeepSound.Common.Types
{
    public class ConverterCompressFactory : ICompressFactory
    {
        public ConverterCompressFactory()
        {
            this.SupportedCompressFormats = new List<AudioType>();
            this.SupportedDecompressFormats = new List<AudioType>();

            this.SupportedCompressFormats.AddRange(new AudioType[] { AudioType.APE, AudioType.FLAC, AudioType.WAV, AudioType.MP3 });

            // These lists are filled apart from the two methods below, so adding a format means
            // changing the lists and the methods.
            this.SupportedDecompressFormats.AddRange(new AudioType[] { AudioType.APE, AudioType.FLAC, AudioType.WAV, AudioType.WMA , AudioType.MP3 , AudioType.CDA});
            
        }
        public List<AudioType> SupportedCompressFormats { get; private set; }

        public List<AudioType> SupportedDecompressFormats { get; private set; }

        public WaveStream GetDecompressorReader(string inputAudioFile)
        {
            // Throws NotSupportedException for an unrecognised extension before any branch runs.
            AudioType audioType = AudioType.FromFile(inputAudioFile);

            // Despite the indentation, this is a flat else-if chain, and each test compares Code
            // through the == operator.
            if (audioType == AudioType.WAV)
                return new WaveReader(inputAudioFile);
            else
                if (audioType == AudioType.FLAC)
                return new FlacFileReader(inputAudioFile);
            else
                    if (audioType == AudioType.WMA)
                return new WMAFileReader(inputAudioFile);
            else
                        if (audioType == AudioType.MP3)
                return new Mp3FileReader(inputAudioFile);
            else
                            if (audioType == AudioType.APE)
                return new APEReader(inputAudioFile);
            else
                               if (audioType == AudioType.CDA)
                return new CDAFileReader(inputAudioFile);
            return null;
        }        

        /// <summary>
        /// Each writer copies reader.Format; APEWriter also needs the total length up front, cast
        /// from the reader's long Length to int.
        /// </summary>
        public Stream GetCompressorWriter(string outputAudioFile , WaveStream reader)
        {
            AudioType audioType = AudioType.FromFile(outputAudioFile);            

            // WMA and CDA get no writer: the empty WMA branch and the unlisted CDA case both fall
            // through, and null is returned.
            if (audioType == AudioType.WAV)
                return new WaveWriter(outputAudioFile, reader.Format);
            else
                if (audioType == AudioType.FLAC)
                    return new FlacFileWriter(outputAudioFile, reader.Format);
            else
                    if (audioType == AudioType.WMA)
                    { }
            else
                        if (audioType == AudioType.MP3)
                return new Mp3Writer(outputAudioFile, reader.Format, 160);                           
            else
                            if (audioType == AudioType.APE)
                return new APEWriter(reader.Format,outputAudioFile, (int)reader.Length);
            return null;
        }
    }
}
