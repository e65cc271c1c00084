/*
 * Tracks the temp WAV files made for source files so they can be reused and later deleted.
 * GetTempWav derives the temp name through DSHelpers.GetTempFileHash, records it and reports
 * whether the file is already on disk, so callers can skip a repeated conversion. Subclasses fill
 * such a file from a WaveStream with WriteTempWav. RemoveTempWav deletes a temp file and forgets
 * it. The tempFiles map is the state shared with subclasses.
 */
using Raltanex.DeepSound.Common.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Raltanex.Utils;
using Raltanex.MediaLib.Wave;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class BaseTempWavManager
    {
        /// <summary>
        /// Maps a lowercased source path to its temp file path. Registering the same source again
        /// overwrites the entry with the same value.
        /// </summary>
        protected Dictionary<string, string> tempFiles = new Dictionary<string, string>();

        public TempFileInfo GetTempWav(string sourceFileName)
        {
            string tempWavFileName = DSHelpers.GetTempFileHash(sourceFileName);

            // Only the key is lowercased, so RemoveTempWav finds it whatever casing the caller
            // uses.
            tempFiles[sourceFileName.ToLower()] = tempWavFileName;
            return new TempFileInfo
            {
                TempFileName = tempWavFileName,
                FileExists = File.Exists(tempWavFileName),
            };
        }

        /// <summary>
        /// Writes all that the reader gives into a WAV at tempFileName; FileMode.Create overwrites
        /// any file already there. On a failure the partly written WAV is deleted, since it would
        /// be reused later as a complete one.
        /// </summary>
        protected static void WriteTempWav(WaveStream reader, string tempFileName, byte[] buffer)
        {
            try
            {
                using (FileStream outStream = new FileStream(tempFileName, FileMode.Create))
                {
                    using (WaveWriter writer = new WaveWriter(outStream, reader.Format))
                    {
                        int readed = 0;
                        // The loop ends when Read returns 0. Only the bytes actually read are
                        // written, so a short last read adds no stale buffer data.
                        while ((readed = reader.Read(buffer, 0, buffer.Length)) > 0)
                            writer.Write(buffer, 0, readed);
                    }
                }
            }
            catch
            {
                FileUtils.DeleteFileSafe(tempFileName);
                throw;
            }
        }

        public virtual void RemoveTempWav(string fullPath)
        {
            if (!string.IsNullOrEmpty(fullPath))
            {
                fullPath = fullPath.ToLower();

                // Paths never registered through GetTempWav are ignored.
                if (tempFiles.ContainsKey(fullPath))
                {
                    FileUtils.DeleteFileSafe(tempFiles[fullPath]);
                    tempFiles.Remove(fullPath);
                }
            }
        }
    }
}
