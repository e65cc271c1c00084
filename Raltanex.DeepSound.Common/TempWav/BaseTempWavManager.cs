using Raltanex.DeepSound.Common.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Raltanex.Utils;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class BaseTempWavManager
    {
        /// <summary>
        /// Maps lower-cased source path to its temp file path, so lookups ignore letter case.
        /// </summary>
        protected Dictionary<string, string> tempFiles = new Dictionary<string, string>();

        public TempFileInfo GetTempWav(string sourceFileName)
        {
            string tempWavFileName = DSHelpers.GetTempFileHash(sourceFileName);

            // Records the mapping even when the file does not exist yet, so RemoveTempWav can
            // delete whatever gets written there later.
            tempFiles[sourceFileName.ToLower()] = tempWavFileName;
            return new TempFileInfo
            {
                TempFileName = tempWavFileName,
                FileExists = File.Exists(tempWavFileName),
            };
        }

        public virtual void RemoveTempWav(string fullPath)
        {
            if (!string.IsNullOrEmpty(fullPath))
            {
                fullPath = fullPath.ToLower();

                // Paths never handed to GetTempWav are ignored; a null or empty path does nothing.
                if (tempFiles.ContainsKey(fullPath))
                {
                    FileUtils.DeleteFileSafe(tempFiles[fullPath]);
                    tempFiles.Remove(fullPath);
                }
            }
        }
    }
}
