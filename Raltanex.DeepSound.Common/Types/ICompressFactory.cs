/*
 * Contract for a codec factory: it lists the audio types it can compress or decompress, and opens
 * a decoding WaveStream or an encoding Stream for a file.
 */
using System.Collections.Generic;
using System.IO;
using Raltanex.MediaLib.Wave;

namespace Raltanex.DeepSound.Common.Types
{
    public interface ICompressFactory
    {
        List<AudioType> SupportedCompressFormats { get; }
        List<AudioType> SupportedDecompressFormats { get; }

        WaveStream GetDecompressorReader(string inputAudioFile);
        Stream GetCompressorWriter(string outputAudioFile, WaveStream reader);
    }
}
