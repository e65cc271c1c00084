/*
 * Builds the audio the tests work on: a fresh temp folder per caller, a fixed 16-bit sample
 * pattern, a WAV file written through WaveWriter, the raw data-chunk bytes read back through
 * WaveReader, and compressed copies made by running ffmpeg.
 */
using System;
using System.Diagnostics;
using System.IO;
using Raltanex.MediaLib.Wave;

namespace Raltanex.DeepSound.Tests
{
    /// <summary>
    /// Makes the tests' audio: a short generated 16-bit WAV, and ffmpeg for compressed inputs.
    /// </summary>
    public static class AudioFiles
    {
        public static string NewFolder()
        {
            // The GUID in "N" form is 32 hex digits with no hyphens, so no two callers share a
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "DeepSoundTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static byte[] Samples(int frames, int channels = 2)
        {
            // Two bytes per sample: 20000 stereo frames give 80000 bytes.
            byte[] data = new byte[frames * channels * 2];
            for (int i = 0; i < data.Length / 2; i++)
            {
                // i / 2 is integer division, so both samples of a stereo frame share the sine
                // value; (i % 7) * 3 adds 0 to 18 so they still differ, e.g. i = 0 gives 0 and i =
                // 1 gives 3.
                short sample = (short)(8000 * Math.Sin(i / 2 * 0.05) + (i % 7) * 3);
                // Low byte first, the little-endian order PCM WAV uses for 16-bit samples.
                data[i * 2] = (byte)sample;
                data[i * 2 + 1] = (byte)(sample >> 8);
            }
            return data;
        }

        public static string Wav(string path, byte[] samples, int bitsPerSample = 16)
        {
            // bitsPerSample changes only the header; the bytes are written as given, and disposing
            // the writer fills in the sizes.
            using (WaveWriter writer = new WaveWriter(path, new WaveFormat(44100, bitsPerSample, 2)))
            {
                writer.Write(samples, 0, samples.Length);
            }
            return path;
        }

        public static byte[] ReadSamples(string wavPath)
        {
            using (WaveReader reader = new WaveReader(wavPath))
            using (MemoryStream memory = new MemoryStream())
            {
                reader.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static string Encode(string wavPath, string outputPath)
        {
            // ffmpeg must be on the PATH; it picks the output format from the extension of
            // outputPath, and -y lets it overwrite.
            ProcessStartInfo startInfo = new ProcessStartInfo("ffmpeg", $"-y -v error -nostdin -i \"{wavPath}\" \"{outputPath}\"") { UseShellExecute = false };
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new IOException("ffmpeg could not make " + outputPath);
            }
            return outputPath;
        }
    }
}
