/*
 * Supplies CD Audio (.cda) tracks as cached temp files; only reading to a stream is supported, and
 * ToTempWav and FromTempWav throw. ToTempStream takes the track number from the file's position
 * among the drive's sorted root files. The cache name comes from the path plus the track size, so
 * a disc whose track has a different size gets a new file. A cached file is reused; otherwise
 * CDAudioStream saves the track and reports progress through the handler.
 */
using Raltanex.MediaLib.CDA;
using Raltanex.Utils;
using Ripper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class CDATempWavManager : BaseTempWavManager, ITempWavManager
    {
        public Tuple<string, string> SupportedFormat => new Tuple<string, string>("cda", "CD Audio(.cda)");
        public bool CanWrite => false;
        public bool ShowProgress => true;

        CDDrive cdDrive = new CDDrive();

        public string ToTempWav(string sourceFileName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds the temp file from the latest call and is overwritten on each call.
        /// </summary>
        string tempCDFileName;
        public Stream ToTempStream(string sourceFileName, CdReadProgressEventHandler progressHandler)
        {
            string drivePath = Path.GetPathRoot(sourceFileName);
            // Example: root files D:\Track01.cda and D:\Track02.cda sort to indexes 0 and 1, so
            // Track02 becomes track 2. A path that is not found gives IndexOf -1, which makes
            // trackIndex 0.
            int trackIndex = Directory.GetFiles(drivePath).OrderBy(f => f).Select(f => f.ToLower()).ToList().IndexOf(sourceFileName.ToLower()) + 1;

            try
            {
                // The drive letter is the first character of the root, e.g. 'D' from "D:\".
                cdDrive.Open(drivePath[0]);
                cdDrive.Refresh();

                // For example, D:\Track02.cda becomes "D:\Track02.cda-" followed by that track's
                // size.
                sourceFileName = $"{sourceFileName}-{cdDrive.TrackSize(trackIndex)}";

                tempCDFileName = Helpers.DSHelpers.GetTempFileHash(sourceFileName);
                tempFiles[sourceFileName.ToLower()] = tempCDFileName;

                if (File.Exists(tempCDFileName))
                {
                    return File.OpenRead(tempCDFileName);
                }

                using (CDAudioStream cdAudioStream = new CDAudioStream(cdDrive, trackIndex, progressHandler))
                {
                    try
                    {
                        cdAudioStream.SaveToFile(tempCDFileName);
                    }
                    catch
                    {
                        // A partly saved track would be reopened later as a complete one.
                        FileUtils.DeleteFileSafe(tempCDFileName);
                        throw;
                    }
                    return File.OpenRead(tempCDFileName);
                }
            }
            finally
            {
                // This runs on every exit, including after the returned stream is opened; the
                // caller owns that stream.
                cdDrive.Close();
            }
        }

        public override void RemoveTempWav(string fullPath)
        {
            if (!string.IsNullOrEmpty(fullPath))
            {
                fullPath = fullPath.ToLower();

                // Any key with this prefix matches, which covers the size-suffixed keys. ToList
                // copies the keys so entries can be removed while looping.
                foreach (var item in tempFiles.Keys.Where(k => k.StartsWith(fullPath)).ToList())
                {
                    FileUtils.DeleteFileSafe(tempFiles[item]);
                    tempFiles.Remove(item);
                }
            }
        }

        public void FromTempWav(string tempWavFileName)
        {
            throw new NotSupportedException();
        }
    }
}
