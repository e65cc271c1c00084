// Stand-in for the maker's media library, which is not here: the codecs are handed on to ffmpeg.
using System;
using System.Diagnostics;
using System.IO;
using Raltanex.MediaLib.Wave;

namespace Raltanex.MediaLib
{
    internal static class Ffmpeg
    {
        public static void Run(string arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("ffmpeg", "-y -v error -nostdin " + arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(startInfo))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new IOException("ffmpeg failed: " + errors.Trim());
            }
        }

        public static string TempWavName()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
        }
    }

    /// <summary>
    /// Decodes its file to a temporary 16-bit WAV through ffmpeg and reads that.
    /// </summary>
    public class DecodedWaveReader : WaveReader
    {
        private readonly string tempFileName = Ffmpeg.TempWavName();

        public DecodedWaveReader(string fileName)
        {
            Ffmpeg.Run($"-i \"{fileName}\" -vn -f wav -c:a pcm_s16le \"{tempFileName}\"");
            Open(tempFileName);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            File.Delete(tempFileName);
        }
    }

    /// <summary>
    /// Collects a temporary WAV and has ffmpeg encode it into the target file when disposed.
    /// </summary>
    public class EncodingWaveWriter : WaveWriter
    {
        private readonly string tempFileName;
        private readonly string fileName;
        private readonly string codecArguments;

        public EncodingWaveWriter(string fileName, WaveFormat format, string codecArguments)
            : this(Ffmpeg.TempWavName(), fileName, format, codecArguments)
        {
        }

        private EncodingWaveWriter(string tempFileName, string fileName, WaveFormat format, string codecArguments)
            : base(tempFileName, format)
        {
            this.tempFileName = tempFileName;
            this.fileName = fileName;
            this.codecArguments = codecArguments;
        }

        private bool encoded;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && !encoded)
            {
                encoded = true;
                try
                {
                    Ffmpeg.Run($"-i \"{tempFileName}\" {codecArguments} \"{fileName}\"");
                }
                finally
                {
                    File.Delete(tempFileName);
                }
            }
        }
    }
}

namespace Raltanex.MediaLib.FLAC
{
    public class FlacFileReader : DecodedWaveReader
    {
        public FlacFileReader(string fileName) : base(fileName) { }
    }

    public class FlacFileWriter : EncodingWaveWriter
    {
        public FlacFileWriter(string fileName, WaveFormat format) : base(fileName, format, "-f flac -c:a flac") { }
    }
}

namespace Raltanex.MediaLib.MP3
{
    public class Mp3FileReader : DecodedWaveReader
    {
        public Mp3FileReader(string fileName) : base(fileName) { }
    }
}

namespace Raltanex.MediaLib.MP3Lame
{
    public class Mp3Writer : EncodingWaveWriter
    {
        /// <param name="bitrate">kbit/s</param>
        public Mp3Writer(string fileName, WaveFormat format, uint bitrate) : base(fileName, format, $"-f mp3 -c:a libmp3lame -b:a {bitrate}k") { }
    }
}

namespace Raltanex.MediaLib.WMF
{
    public class WMAFileReader : DecodedWaveReader
    {
        public WMAFileReader(string fileName) : base(fileName) { }
    }
}

namespace Raltanex.MediaLib.APE
{
    /// <summary>
    /// Reads real Monkey's Audio files and the WAV data that APEWriter leaves, through ffmpeg.
    /// </summary>
    public class APEReader : DecodedWaveReader
    {
        public APEReader(string fileName) : base(fileName) { }
    }

    /// <summary>
    /// Plain stand-in: no served package encodes Monkey's Audio, so the WAV data is written under
    /// the .ape name. The length is not needed for that.
    /// </summary>
    public class APEWriter : WaveWriter
    {
        public APEWriter(WaveFormat format, string fileName, int length) : base(fileName, format) { }
    }
}
