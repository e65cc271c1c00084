/*
 * Runs Coder end to end on real files: tests hide one or both secrets in a generated carrier WAV,
 * check the result, and extract them again with a fresh Coder to compare names, order and bytes.
 * Other tests cover refusals, the per-block events, the password checks and progress of
 * EncoderViewModel, and a FLAC round trip through TempWavFactory. xUnit builds a new instance for
 * each test, so every test gets its own folder, carrier and secrets, and Dispose deletes the
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using Raltanex.DeepSound.Common.TempWav;
using Raltanex.DeepSound.Modules.FragileStg.Properties;
using Raltanex.DeepSound.Modules.FragileStg.ViewModel;
using Raltanex.DeepSound.Steganography.Fragile;
using Raltanex.Utils.Exceptions;
using Xunit;

namespace Raltanex.DeepSound.Tests
{
    public class CoderTests : IDisposable
    {
        private readonly string folder = AudioFiles.NewFolder();
        private readonly string carrier;
        private readonly string[] secrets;

        public CoderTests()
        {
            // 20000 stereo frames: 80000 bytes, or 40000 16-bit samples.
            carrier = AudioFiles.Wav(Path.Combine(folder, "carrier.wav"), AudioFiles.Samples(20000));
            secrets = new[] { Path.Combine(folder, "notes.txt"), Path.Combine(folder, "photo.bin") };
            File.WriteAllText(secrets[0], "meet at noon");
            // 3000 bytes of a repeating pattern, enough to span several encode blocks.
            File.WriteAllBytes(secrets[1], Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray());
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private Coder NewCoder(string output, params string[] files)
        {
            // The files to hide go into BaseFile.InnerFiles in the order given, and that order is
            // what AssertExtracted expects back.
            Coder coder = new Coder { BaseFile = new BaseFile(carrier), OriginalBaseFile = carrier, EncoderOutputFilePath = output };
            coder.BaseFile.InnerFiles.AddRange(files);
            return coder;
        }

        private void AssertExtracted(string wav, Coder coder)
        {
            // A new folder per call, so extracted files keep their plain names instead of clashing
            // with earlier extractions.
            string outputFolder = Path.Combine(folder, "out" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(outputFolder);

            var extracted = coder.DecodeFilesFromWav(wav, outputFolder);

            // Compares file names and their order, then contents pair by pair.
            Assert.Equal(secrets.Select(Path.GetFileName), extracted.Select(Path.GetFileName));
            for (int i = 0; i < secrets.Length; i++)
                Assert.Equal(File.ReadAllBytes(secrets[i]), File.ReadAllBytes(extracted[i]));
        }

        [Fact]
        public void HidesTwoFilesAndGivesThemBack()
        {
            string output = Path.Combine(folder, "result.wav");
            Coder coder = NewCoder(output, secrets);

            coder.EncodeFilesToWav();

            Assert.Equal("DSC2", Coder.ReadTag(output));
            // The untouched carrier has no tag, so ReadTag gives null.
            Assert.Null(Coder.ReadTag(carrier));
            // The hidden data goes into the samples, so the result is exactly as long as the
            // carrier.
            Assert.Equal(new FileInfo(carrier).Length, new FileInfo(output).Length);
            AssertExtracted(output, new Coder());
        }

        [Fact]
        public void EncryptedFilesNeedTheRightPassword()
        {
            string output = Path.Combine(folder, "result.wav");
            Coder coder = NewCoder(output, secrets);
            coder.Encrypt = true;
            coder.KeyUnicode = "pässword";

            coder.EncodeFilesToWav();

            AssertExtracted(output, new Coder { KeyUnicode = "pässword" });
            // Both a wrong password and no password at all must be refused with NoticeException.
            Assert.Throws<NoticeException>(() => new Coder { KeyUnicode = "password" }.DecodeFilesFromWav(output, folder));
            Assert.Throws<NoticeException>(() => new Coder().DecodeFilesFromWav(output, folder));
        }

        [Fact]
        public void FilesLargerThanTheCarrierAreRefusedBeforeAnythingIsWritten()
        {
            string big = Path.Combine(folder, "big.bin");
            // A 25000-byte secret, more than this 80000-byte carrier is expected to hold.
            File.WriteAllBytes(big, new byte[25000]);
            string output = Path.Combine(folder, "result.wav");

            Assert.Throws<NoticeException>(() => NewCoder(output, big).EncodeFilesToWav());
            // The refusal comes before the output file is created.
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void OtherSampleSizesAreRefused()
        {
            // Rewrites the carrier with a header saying 8 bits per sample; encoding it must then
            // fail with NoticeException.
            AudioFiles.Wav(carrier, new byte[40000], 8);

            Assert.Throws<NoticeException>(() => NewCoder(Path.Combine(folder, "result.wav"), secrets).EncodeFilesToWav());
        }

        [Fact]
        public void EncodedElementIsRaisedOncePerBlockThatCarriedData()
        {
            Coder coder = NewCoder(Path.Combine(folder, "result.wav"), secrets[1]);
            coder.EncodeQualityMode = EncodeQualityMode.Low;
            coder.BuffSize = 1024;
            int raised = 0;
            coder.OnEncodedElement += (sender, e) => raised++;

            coder.EncodeFilesToWav();

            // Header: 80 samples at one bit; payload: tag, count, name, length and the data.
            long payloadBits = (4 + 4 + 1 + "photo.bin".Length + 4 + 3000) * 8L;
            // Worked numbers: the payload is 3022 bytes, 24176 bits; at 4 bits per sample that is
            // 6044 samples, plus 80 header samples gives 6124.
            long samples = 80 + payloadBits / 4;
            // 6124 samples are 12248 bytes; rounded up to whole 1024-byte blocks that is 12
            // events.
            Assert.Equal((int)((samples * 2 + 1023) / 1024), raised);
            AssertExtractedSingle(coder.EncoderOutputFilePath);
        }

        private void AssertExtractedSingle(string wav)
        {
            string extracted = new Coder().DecodeFilesFromWav(wav, folder).Single();
            Assert.Equal(File.ReadAllBytes(secrets[1]), File.ReadAllBytes(extracted));
            // photo.bin already exists in this folder, so the extracted copy is named
            // photo(1).bin.
            Assert.Equal(Path.Combine(folder, "photo(1).bin"), extracted);
        }

        [Fact]
        public void CanEncodeChecksThePasswords()
        {
            EncoderViewModel viewModel = new EncoderViewModel { EncryptChecked = true };

            Assert.False(viewModel.CanEncode("", null));
            // Encryption on with an empty password gives T007; two different passwords give T057.
            Assert.Equal(Resources.T007, viewModel.PasswordError);
            Assert.False(viewModel.CanEncode("one", "two"));
            Assert.Equal(Resources.T057, viewModel.PasswordError);
            Assert.True(viewModel.CanEncode("same", "same"));
            viewModel.EncryptChecked = false;
            // With encryption off the passwords are not compared and the error text is cleared.
            Assert.True(viewModel.CanEncode("one", "two"));
            Assert.Equal(string.Empty, viewModel.PasswordError);
        }

        [Fact]
        public void EncodeProgressEndsNearTheMaximumForLargeSecrets()
        {
            // A 1280000-byte carrier and a 153600-byte secret make the encode run over many steps;
            // the final progress must still land between 99 and 101.
            AudioFiles.Wav(carrier, AudioFiles.Samples(320000));
            string large = Path.Combine(folder, "large.bin");
            File.WriteAllBytes(large, new byte[150 * 1024]);
            Coder coder = NewCoder(Path.Combine(folder, "result.wav"), large);
            EncoderViewModel viewModel = new EncoderViewModel(coder);

            coder.EncodeFilesToWav();

            Assert.InRange(viewModel.CurrentProgress, 99.0, 101.0);
        }

        [Fact]
        public void FlacResultStillGivesTheFilesBack()
        {
            string tempResult = Path.Combine(folder, "result.tmp");
            // The result goes to a .tmp file, as a temp WAV would be named.
            NewCoder(tempResult, secrets).EncodeFilesToWav();

            // The ".flac" manager turns result.tmp into result.flac beside it and deletes the
            // .tmp.
            TempWavFactory.Instance[".flac"].FromTempWav(tempResult);

            string flac = Path.Combine(folder, "result.flac");
            Assert.False(File.Exists(tempResult));
            string tempWav = TempWavFactory.Instance[flac].ToTempWav(flac);
            // The tag survives because FLAC is lossless.
            Assert.Equal("DSC2", Coder.ReadTag(tempWav));
            AssertExtracted(tempWav, new Coder());
            // Deletes the temp WAV that ToTempWav made for the FLAC file.
            TempWavFactory.Instance.RemoveTempWavFile(flac);
        }
    }
}
