/*
 * Checks TempWavFactory and its managers on real files: an input is turned into a temporary WAV
 * with ToTempWav, a temp WAV is turned into an output format with FromTempWav, and
 * RemoveTempWavFile deletes the temp copy made for a given input. Inputs are 0.1 s of generated
 * stereo audio, encoded by ffmpeg where a compressed file is needed, and each test removes the
 * temp WAVs it made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Raltanex.DeepSound.Common.TempWav;
using Xunit;

namespace Raltanex.DeepSound.Tests
{
    public class TempWavTests : IDisposable
    {
        private readonly string folder = AudioFiles.NewFolder();
        /// <summary>
        /// 4410 frames at 44100 Hz: 0.1 s, 17640 bytes.
        /// </summary>
        private readonly byte[] samples = AudioFiles.Samples(4410);

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FlacBecomesTempWavAndTempWavBecomesFlacThroughFlacExe()
        {
            string flac = AudioFiles.Encode(AudioFiles.Wav(Path.Combine(folder, "in.wav"), samples), Path.Combine(folder, "song.flac"));
            // The factory's indexer picks the manager by the file's extension.
            ITempWavManager manager = TempWavFactory.Instance[flac];

            string tempWav = manager.ToTempWav(flac);

            // FLAC is lossless, so the temp WAV holds exactly the original bytes.
            Assert.Equal(samples, AudioFiles.ReadSamples(tempWav));
            string copy = Path.Combine(folder, "copy.tmp");
            File.Copy(tempWav, copy);
            // FromTempWav writes copy.flac next to copy.tmp and deletes the .tmp.
            manager.FromTempWav(copy);
            Assert.False(File.Exists(copy));
            string flacCopy = Path.Combine(folder, "copy.flac");
            Assert.Equal(samples, AudioFiles.ReadSamples(manager.ToTempWav(flacCopy)));

            // flac.exe refuses to overwrite copy.flac: the failure is reported and the temp WAV kept.
            File.Copy(tempWav, copy);
            Assert.Throws<IOException>(() => manager.FromTempWav(copy));
            Assert.True(File.Exists(copy));
            // Two inputs were converted, so two temp WAVs are removed.
            TempWavFactory.Instance.RemoveTempWavFile(flac);
            TempWavFactory.Instance.RemoveTempWavFile(flacCopy);
        }

        [Theory]
        [InlineData("song.mp3")]
        [InlineData("song.wma")]
        public void LossyFormatsBecomeTempWav(string name)
        {
            string input = AudioFiles.Encode(AudioFiles.Wav(Path.Combine(folder, "in.wav"), samples), Path.Combine(folder, name));

            string tempWav = TempWavFactory.Instance[input].ToTempWav(input);

            // A lossy input gets a temp WAV at a path of its own.
            Assert.NotEqual(input, tempWav);
            // Lossy codecs can change the length, so only half of the original byte count is
            // required.
            Assert.True(AudioFiles.ReadSamples(tempWav).Length >= samples.Length / 2);
            TempWavFactory.Instance.RemoveTempWavFile(input);
        }

        [Fact]
        public void ApeFromTempWavThenToTempWavGivesTheSamplesBack()
        {
            string tempWav = AudioFiles.Wav(Path.Combine(folder, "result.tmp"), samples);
            // The indexer also takes a bare extension, which is how an output manager is chosen.
            ITempWavManager manager = TempWavFactory.Instance[".ape"];

            manager.FromTempWav(tempWav);

            string ape = Path.Combine(folder, "result.ape");
            // As with FLAC, the .tmp is deleted once result.ape is written.
            Assert.False(File.Exists(tempWav));
            Assert.Equal(samples, AudioFiles.ReadSamples(manager.ToTempWav(ape)));
            TempWavFactory.Instance.RemoveTempWavFile(ape);
        }

        [Fact]
        public void WavPassesThrough()
        {
            // The extension is upper-case, so this also checks that matching ignores case.
            string wav = AudioFiles.Wav(Path.Combine(folder, "song.WAV"), samples);
            ITempWavManager manager = TempWavFactory.Instance[wav];

            // A WAV serves as its own temp WAV, and neither FromTempWav nor RemoveTempWavFile may
            // delete it.
            Assert.Equal(wav, manager.ToTempWav(wav));
            manager.FromTempWav(wav);
            TempWavFactory.Instance.RemoveTempWavFile(wav);
            Assert.True(File.Exists(wav));
        }

        [Fact]
        public void SupportedFormats()
        {
            // Inputs include the lossy and CD formats; outputs are only wav, flac and ape, in this
            // order.
            Assert.Equal(new[] { "wav", "flac", "wma", "mp3", "ape", "cda" }, TempWavFactory.Instance.SupportedInputFormats.Select(f => f.Item1));
            Assert.Equal(new[] { "wav", "flac", "ape" }, TempWavFactory.Instance.SupportedOutputFormats.Select(f => f.Item1));
            // Matching ignores case here too; cda is accepted only as an input.
            Assert.True(TempWavFactory.Instance.IsInputFileSupported("Track01.CDA"));
            Assert.False(TempWavFactory.Instance.IsInputFileSupported("notes.txt"));
            Assert.False(TempWavFactory.Instance.IsInputFileSupported("noextension"));
        }

        [Fact]
        public void RemoveTempWavFileDeletesTheTempCopyAndCaseDoesNotMatter()
        {
            // WAV data under an .ape name; the test checks only that a temp copy appears and is
            // removed.
            string ape = AudioFiles.Wav(Path.Combine(folder, "song.ape"), samples);
            string tempWav = TempWavFactory.Instance[ape].ToTempWav(ape);
            Assert.True(File.Exists(tempWav));

            // The upper-cased path still finds the temp copy made for the original path.
            TempWavFactory.Instance.RemoveTempWavFile(ape.ToUpper());

            Assert.False(File.Exists(tempWav));
            Assert.True(File.Exists(ape));
        }

        [Fact]
        public void UnknownExtensionsFailAsTheIndexerSays()
        {
            // An unknown extension throws KeyNotFoundException; a name with no extension throws
            // ArgumentOutOfRangeException.
            Assert.Throws<KeyNotFoundException>(() => TempWavFactory.Instance["notes.txt"]);
            Assert.Throws<ArgumentOutOfRangeException>(() => TempWavFactory.Instance["noextension"]);
        }
    }
}
