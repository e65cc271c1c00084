// Plain stand-in for the maker's CD ripper and CD audio reader, which are not here: a CD drive
// is a device, so this is a drive with no disc in it.
using System;
using System.IO;
using Raltanex.MediaLib.Wave;

namespace Ripper
{
    public delegate void CdReadProgressEventHandler(object sender, EventArgs e);

    public class CDDrive
    {
        public const string NoDiscMessage = "There is no audio CD in the drive.";

        public bool Open(char drive) => false;
        public bool Refresh() => false;
        public int TrackSize(int track) => 0;
        public bool Close() => true;
    }

    public class CDAudioStream : IDisposable
    {
        public CDAudioStream(CDDrive drive, int track, CdReadProgressEventHandler progressHandler)
        {
            throw new IOException(CDDrive.NoDiscMessage);
        }

        public void SaveToFile(string fileName) => throw new IOException(CDDrive.NoDiscMessage);
        public void Dispose() { }
    }
}

namespace Raltanex.MediaLib.CDA
{
    public class CDAFileReader : WaveReader
    {
        public CDAFileReader(string fileName)
        {
            throw new IOException(Ripper.CDDrive.NoDiscMessage);
        }
    }
}
