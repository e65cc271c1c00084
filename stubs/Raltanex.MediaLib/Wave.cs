// Stand-in for the maker's media library (Raltanex.MediaLib.Wave), which is not here: PCM WAV reading and writing.
using System;
using System.IO;
using System.Text;

namespace Raltanex.MediaLib.Wave
{
    public class WaveFormat
    {
        public WaveFormat(int sampleRate, int bitsPerSample, int channels)
        {
            SampleRate = sampleRate;
            BitsPerSample = bitsPerSample;
            Channels = channels;
        }

        public int SampleRate { get; private set; }
        public int BitsPerSample { get; private set; }
        public int Channels { get; private set; }
        public int BlockAlign => Channels * BitsPerSample / 8;
        public int AverageBytesPerSecond => SampleRate * BlockAlign;
    }

    /// <summary>
    /// A readable stream of PCM bytes; Length counts the bytes of the samples.
    /// </summary>
    public abstract class WaveStream : Stream
    {
        public WaveFormat Format { get; protected set; }
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }

    public class WaveReader : WaveStream
    {
        private Stream stream;
        private long dataStart;
        private long dataLength;

        public WaveReader(string fileName)
        {
            Open(fileName);
        }

        protected WaveReader()
        {
        }

        protected void Open(string fileName)
        {
            stream = File.OpenRead(fileName);
            BinaryReader reader = new BinaryReader(stream);
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                throw new InvalidDataException("Not a RIFF file: " + fileName);
            reader.ReadInt32();
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                throw new InvalidDataException("Not a WAVE file: " + fileName);
            while (stream.Position + 8 <= stream.Length)
            {
                string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                long size = reader.ReadUInt32();
                long next = stream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    reader.ReadInt16();
                    int channels = reader.ReadInt16();
                    int sampleRate = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt16();
                    Format = new WaveFormat(sampleRate, reader.ReadInt16(), channels);
                }
                else if (id == "data")
                {
                    dataStart = stream.Position;
                    // A data chunk whose size was never written runs to the end of the file.
                    dataLength = Math.Min(size, stream.Length - dataStart);
                    break;
                }
                stream.Position = next;
            }
            if (Format == null || dataStart == 0)
                throw new InvalidDataException("No fmt or data chunk: " + fileName);
        }

        public override long Length => dataLength;

        public override long Position
        {
            get => stream.Position - dataStart;
            set => stream.Position = dataStart + value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return stream.Read(buffer, offset, (int)Math.Min(count, Math.Max(0, dataLength - Position)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && stream != null)
            {
                stream.Dispose();
                stream = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Writes PCM bytes after a WAV header whose sizes are filled in when it is disposed.
    /// </summary>
    public class WaveWriter : Stream
    {
        private Stream stream;
        private long dataLength;

        public WaveWriter(string fileName, WaveFormat format)
            : this(new FileStream(fileName, FileMode.Create), format)
        {
        }

        public WaveWriter(Stream stream, WaveFormat format)
        {
            this.stream = stream;
            Format = format;
            WriteHeader();
        }

        public WaveFormat Format { get; private set; }

        private void WriteHeader()
        {
            BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII, true);
            stream.Position = 0;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write((uint)(36 + dataLength + (dataLength & 1)));
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)Format.Channels);
            writer.Write(Format.SampleRate);
            writer.Write(Format.AverageBytesPerSecond);
            writer.Write((short)Format.BlockAlign);
            writer.Write((short)Format.BitsPerSample);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write((uint)dataLength);
            writer.Flush();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            dataLength += count;
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => dataLength;
        public override long Position { get => dataLength; set => throw new NotSupportedException(); }
        public override void Flush() => stream.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing && stream != null)
            {
                if ((dataLength & 1) == 1)
                    stream.WriteByte(0);
                WriteHeader();
                stream.Dispose();
                stream = null;
            }
            base.Dispose(disposing);
        }
    }
}
