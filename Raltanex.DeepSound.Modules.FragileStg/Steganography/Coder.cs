/*
 * Hides a bundle of files in a 16-bit WAV and gets them back. EncodeFilesToWav packs
 * BaseFile.InnerFiles with BuildPayload and, if Encrypt is set, encrypts the bundle with a key
 * from GetKey. It then streams the carrier in blocks, where BitReader and Embed overwrite sample
 * bits, first with the header and then with the payload. DecodeFilesFromWav reverses this path:
 * OpenCarrier, ReadHeader, a BitWriter gathering payload bits, optional decryption, ParsePayload,
 * then writing the files. ReadTag only checks the header. BaseFile and EncoderOutputFilePath must
 * be set before encoding, and KeyUnicode as well when Encrypt is true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Raltanex.MediaLib.Wave;
using Raltanex.Utils;
using Raltanex.Utils.Exceptions;
using Raltanex.Utils.Security;

namespace Raltanex.DeepSound.Steganography.Fragile
{
    /// <summary>
    /// Hides files in the low bits of a 16-bit PCM carrier and gets them back. The header (tag,
    /// quality mode, encryption flag, payload length) takes the lowest bit of the first
    /// HEADER_SAMPLES samples; the payload follows in the low 16 / (int)EncodeQualityMode bits of
    /// each sample. Everything else of the carrier is copied unchanged.
    /// </summary>
    public class Coder
    {
        /// <summary>
        /// Also written at the start of the payload. After decryption, that copy is what
        /// ParsePayload checks, so a wrong password ends in a tag mismatch.
        /// </summary>
        public const string TAG = "DSC2";
        /// <summary>
        /// Header layout: bytes 0-3 hold the tag, byte 4 the quality mode value, byte 5 the
        /// encryption flag, and bytes 6-9 the payload length as a BitConverter Int32.
        /// </summary>
        private const int HEADER_BYTES = 10;
        /// <summary>
        /// One header bit per sample, giving 80 samples, so the payload starts at sample 80.
        /// </summary>
        private const int HEADER_SAMPLES = HEADER_BYTES * 8;

        /// <summary>
        /// Raised once for each BuffSize block of the carrier that carried payload bytes.
        /// </summary>
        public event EventHandler OnEncodedElement;

        public BaseFile BaseFile { get; set; }
        /// <summary>
        /// Carrier bytes of one element.
        /// </summary>
        public int BuffSize { get; set; } = 4096;
        /// <summary>
        /// Stored in header byte 4 as its number (16, 8 or 4). The decoder divides 16 by that byte
        /// to get the bits per sample.
        /// </summary>
        public EncodeQualityMode EncodeQualityMode { get; set; } = EncodeQualityMode.Normal;
        /// <summary>
        /// When true, the payload goes through AESUtils.EncryptData with the GetKey key, and header
        /// byte 5 becomes 1.
        /// </summary>
        public bool Encrypt { get; set; }
        /// <summary>
        /// Hashed by GetKey, so null is treated like an empty password.
        /// </summary>
        public string KeyUnicode { get; set; }
        public string OriginalBaseFile { get; set; }
        /// <summary>
        /// The WaveWriter here takes the carrier's format unchanged.
        /// </summary>
        public string EncoderOutputFilePath { get; set; }

        /// <summary>
        /// Encryption runs before the header is built, because bytes 6-9 must hold the length of
        /// the bytes actually embedded.
        /// </summary>
        public void EncodeFilesToWav()
        {
            byte[] payload = BuildPayload();
            if (Encrypt)
                payload = AESUtils.EncryptData(payload, GetKey());

            byte[] header = new byte[HEADER_BYTES];
            Encoding.ASCII.GetBytes(TAG).CopyTo(header, 0);
            header[4] = (byte)EncodeQualityMode;
            header[5] = (byte)(Encrypt ? 1 : 0);
            BitConverter.GetBytes(payload.Length).CopyTo(header, 6);

            // Payload bits per sample: High gives 16/16 = 1, Normal gives 16/8 = 2, Low gives 16/4
            // = 4. Each divides 8, so the payload bit count divides evenly and BitReader's zero
            // fill is never reached.
            int bits = 16 / (int)EncodeQualityMode;
            using (WaveReader reader = OpenCarrier(BaseFile.WavFileName))
            {
                // Counts only the samples after the header. Example: 1,000,160 bytes are 500,080
                // samples, minus 80 leaves 500,000. At 2 bits (Normal) that is 1,000,000 bits, or
                // 125,000 payload bytes.
                long capacityBits = (reader.Length / 2 - HEADER_SAMPLES) * bits;
                // The long cast keeps the bit count from overflowing int. Math.Max stops a carrier
                // shorter than the header from reporting a negative size.
                if ((long)payload.Length * 8 > capacityBits)
                    throw new NoticeException($"The secret files need {payload.Length} bytes, but the carrier can hold only {Math.Max(0, capacityBits / 8)} bytes.");

                BitReader headerBits = new BitReader(header);
                BitReader payloadBits = new BitReader(payload);
                // Rounded down to an even length so whole samples fit in each block: 4097 becomes
                // 4096.
                byte[] buffer = new byte[BuffSize - BuffSize % 2];
                using (WaveWriter writer = new WaveWriter(EncoderOutputFilePath, reader.Format))
                {
                    int count;
                    // ReadBlock fills the buffer unless the carrier ends, so only the last block
                    // can be short.
                    while ((count = ReadBlock(reader, buffer)) > 0)
                    {
                        bool carriedPayload = false;
                        // The i + 1 < count test leaves a trailing odd byte unchanged, but it is
                        // still written below.
                        for (int i = 0; i + 1 < count; i += 2)
                        {
                            short sample = BitConverter.ToInt16(buffer, i);
                            // Header bits come first, one per sample, then payload bits. Samples
                            // after both are written back with their value unchanged.
                            if (!headerBits.End)
                                sample = Embed(sample, headerBits.Read(1), 1);
                            else if (!payloadBits.End)
                            {
                                sample = Embed(sample, payloadBits.Read(bits), bits);
                                carriedPayload = true;
                            }
                            // Written back low byte first, the same order in which it was read.
                            buffer[i] = (byte)sample;
                            buffer[i + 1] = (byte)(sample >> 8);
                        }
                        writer.Write(buffer, 0, count);
                        // Blocks holding only header bits or only copied samples raise no event.
                        if (carriedPayload)
                            OnEncodedElement?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The carrier's tag, or null where there is none.
        /// </summary>
        public static string ReadTag(string wavFileName)
        {
            // Unlike OpenCarrier, a file that is not 16-bit gives null instead of an exception. A
            // file shorter than the header also gives null, through ReadHeader.
            using (WaveReader reader = new WaveReader(wavFileName))
            {
                if (reader.Format.BitsPerSample != 16)
                    return null;
                return IsTagged(ReadHeader(reader)) ? TAG : null;
            }
        }

        /// <summary>
        /// Writes the hidden files into outputFolder, under a new name where one is taken, and
        /// returns their paths. KeyUnicode is the password when the carrier says encrypted.
        /// </summary>
        public List<string> DecodeFilesFromWav(string wavFileName, string outputFolder)
        {
            byte[] payload;
            bool encrypted;
            using (WaveReader reader = OpenCarrier(wavFileName))
            {
                // ReadHeader leaves the reader just past the 80 header samples, which is where the
                // payload loop must begin.
                byte[] header = ReadHeader(reader);
                if (!IsTagged(header))
                    throw new NoticeException("The file holds no hidden files.");
                // Byte 4 holds the mode number, so 8 gives 2 bits per sample.
                int bits = 16 / header[4];
                encrypted = header[5] == 1;
                // The new array starts zeroed, which BitWriter's OR-only writes depend on. If the
                // carrier ends early, the unread bytes stay zero.
                payload = new byte[BitConverter.ToInt32(header, 6)];
                BitWriter payloadBits = new BitWriter(payload);
                byte[] sample = new byte[2];
                // Reads one sample at a time and keeps its low bits, even for negative samples:
                // with 2 bits, sample -3 (0xFFFD) gives 1. A short read at the end of the carrier
                // stops the loop.
                while (!payloadBits.End && ReadBlock(reader, sample) == 2)
                    payloadBits.Write(BitConverter.ToInt16(sample, 0) & ((1 << bits) - 1), bits);
            }

            List<KeyValuePair<string, byte[]>> files;
            try
            {
                if (encrypted)
                {
                    // This NoticeException is thrown inside the try, but it passes the filter
                    // below and reaches the caller unchanged.
                    if (string.IsNullOrEmpty(KeyUnicode))
                        throw new NoticeException("The hidden files are encrypted: enter the password.");
                    payload = AESUtils.DecryptData(payload, GetKey());
                }
                files = ParsePayload(payload);
            }
            catch (Exception ex) when (!(ex is NoticeException))
            {
                // Any other failure in decrypting or parsing, such as a tag mismatch or a
                // truncated stream, is reported as a wrong password when the carrier is encrypted
                // and as damage otherwise.
                throw new NoticeException(encrypted ? "The password is wrong." : "The hidden files are damaged.");
            }

            List<string> result = new List<string>();
            foreach (KeyValuePair<string, byte[]> file in files)
            {
                // ParsePayload has already reduced each name to a bare file name, so the path
                // joins the output folder directly.
                string path = FileUtils.GetUniqueFileName(Path.Combine(outputFolder, file.Key));
                File.WriteAllBytes(path, file.Value);
                result.Add(path);
            }
            return result;
        }

        /// <summary>
        /// The tag, then for each file its name and its bytes.
        /// </summary>
        private byte[] BuildPayload()
        {
            // Layout: 4 tag bytes, an Int32 file count, then for each file a length-prefixed UTF-8
            // name, an Int32 byte count and the bytes. Example: one 3-byte file "a.txt" gives 4 +
            // 4 + (1 + 5) + 4 + 3 = 21 bytes.
            using (MemoryStream memory = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(memory, Encoding.UTF8))
            {
                // A byte array is written raw, without a length prefix, so ParsePayload reads
                // exactly 4 bytes back.
                writer.Write(Encoding.ASCII.GetBytes(TAG));
                writer.Write(BaseFile.InnerFiles.Count);
                foreach (string file in BaseFile.InnerFiles)
                {
                    // Each secret file is read whole into memory.
                    byte[] data = File.ReadAllBytes(file);
                    writer.Write(Path.GetFileName(file));
                    writer.Write(data.Length);
                    writer.Write(data);
                }
                // Flushes before ToArray so buffered bytes reach the MemoryStream.
                writer.Flush();
                return memory.ToArray();
            }
        }

        private static List<KeyValuePair<string, byte[]>> ParsePayload(byte[] payload)
        {
            List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
            using (BinaryReader reader = new BinaryReader(new MemoryStream(payload), Encoding.UTF8))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != TAG)
                    throw new InvalidDataException();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    // Drops any directory part of the stored name.
                    string name = Path.GetFileName(reader.ReadString());
                    // If the stream ends early, BinaryReader.ReadBytes returns fewer bytes, and
                    // ReadInt32 throws.
                    byte[] data = reader.ReadBytes(reader.ReadInt32());
                    files.Add(new KeyValuePair<string, byte[]>(name, data));
                }
            }
            return files;
        }

        private byte[] GetKey()
        {
            // Hashes the password's UTF-16LE bytes with SHA-256, giving a 32-byte key whatever the
            // password length.
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.Unicode.GetBytes(KeyUnicode ?? string.Empty));
            }
        }

        private static WaveReader OpenCarrier(string wavFileName)
        {
            WaveReader reader = new WaveReader(wavFileName);
            if (reader.Format.BitsPerSample != 16)
            {
                // Disposed before throwing so the file is not left open.
                reader.Dispose();
                throw new NoticeException("Only 16-bit PCM audio can carry hidden files.");
            }
            return reader;
        }

        private static byte[] ReadHeader(WaveReader reader)
        {
            // 80 samples of 2 bytes each, 160 bytes.
            byte[] samples = new byte[HEADER_SAMPLES * 2];
            // A file too short to hold a header gives null, which IsTagged treats as untagged.
            if (ReadBlock(reader, samples) < samples.Length)
                return null;
            BitWriter header = new BitWriter(new byte[HEADER_BYTES]);
            for (int i = 0; i < samples.Length; i += 2)
                header.Write(samples[i] & 1, 1);
            return header.Data;
        }

        private static bool IsTagged(byte[] header)
        {
            return header != null && Encoding.ASCII.GetString(header, 0, 4) == TAG;
        }

        private static int ReadBlock(Stream stream, byte[] buffer)
        {
            int total = 0;
            int count;
            // Stream.Read may return fewer bytes than asked for, so it loops until the buffer is
            // full or Read returns 0.
            while (total < buffer.Length && (count = stream.Read(buffer, total, buffer.Length - total)) > 0)
                total += count;
            return total;
        }

        private static short Embed(short sample, int value, int bits)
        {
            // Example: sample 0x1234 with value 3 and 2 bits gives a mask of 3, and the result is
            // 0x1234 & ~3 | 3 = 0x1237.
            int mask = (1 << bits) - 1;
            return (short)((sample & ~mask) | value);
        }

        /// <summary>
        /// Reads a byte array a few bits at a time, highest bits first; past the end it gives zeros.
        /// </summary>
        private class BitReader
        {
            private readonly byte[] data;
            private long position;

            public BitReader(byte[] data)
            {
                this.data = data;
            }

            public bool End => position >= data.LongLength * 8;

            public int Read(int bits)
            {
                int value = 0;
                for (int i = 0; i < bits; i++, position++)
                {
                    // Bit position p is bit 7 - p % 8 of byte p / 8. Example: for data {0xA0},
                    // Read(2) gives 1 then 0, so 2.
                    int bit = position < data.LongLength * 8 ? (data[position / 8] >> (7 - (int)(position % 8))) & 1 : 0;
                    value = (value << 1) | bit;
                }
                return value;
            }
        }

        /// <summary>
        /// Fills a byte array a few bits at a time, highest bits first; bits past the end are dropped.
        /// </summary>
        private class BitWriter
        {
            private long position;

            public BitWriter(byte[] data)
            {
                Data = data;
            }

            public byte[] Data { get; private set; }

            public bool End => position >= Data.LongLength * 8;

            public void Write(int value, int bits)
            {
                for (int i = bits - 1; i >= 0; i--, position++)
                {
                    // Only one bits are set, so Data must start zeroed. Example: Write(2, 2) at
                    // position 0 turns 0x00 into 0x80.
                    if (position < Data.LongLength * 8 && ((value >> i) & 1) == 1)
                        Data[position / 8] |= (byte)(1 << (7 - (int)(position % 8)));
                }
            }
        }
    }
}
