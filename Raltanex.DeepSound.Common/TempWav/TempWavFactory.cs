/*
 * Holds one manager per audio format, keyed by the short extension each one reports in
 * SupportedFormat.Item1, and hands out the manager for a file by its extension. The single
 * instance is built once by the static initializer. The lists of input formats and of writable
 * output formats are read from the same managers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.Utils;

namespace Raltanex.DeepSound.Common.TempWav
{
    public class TempWavFactory
    {
        public static TempWavFactory Instance
        {
            get { return instance; }
        }

        private Dictionary<string, ITempWavManager> managers = new Dictionary<string, ITempWavManager>();

        static TempWavFactory instance = new TempWavFactory();

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so two managers reporting the same extension
        /// would make the type initializer fail.
        /// </summary>
        private TempWavFactory()
        {
            ITempWavManager man = new WavTempWavManager();
            managers.Add(man.SupportedFormat.Item1, man);
            man = new FlacTemWavManager();
            managers.Add(man.SupportedFormat.Item1, man);
            man = new WmaTempWavManager();
            managers.Add(man.SupportedFormat.Item1, man);
            man = new MP3TempWavManager();
            managers.Add(man.SupportedFormat.Item1, man);
            man = new ApeTempWavManager();
            managers.Add(man.SupportedFormat.Item1, man);
            man = new CDATempWavManager();
            managers.Add(man.SupportedFormat.Item1, man);
        }

        public ITempWavManager this[string fileName]
        {
            get
            {
                // "Song.FLAC" gives ".FLAC", then ".flac", then "flac". A name with no extension
                // makes Remove throw ArgumentOutOfRangeException, and an unregistered extension
                // throws KeyNotFoundException.
                return managers[System.IO.Path.GetExtension(fileName).ToLower().Remove(0, 1)];
            }
        }

        public List<Tuple<string, string>> SupportedInputFormats
        {
            get { return (from man in managers select man.Value.SupportedFormat).ToList(); }
        }

        public bool IsInputFileSupported(string fileName)
        {
            string ext = System.IO.Path.GetExtension(fileName).ToLower();
            // An empty extension returns false. The comparison ignores case, and ".cda" is
            // accepted even if it matches no listed format.
            if(!string.IsNullOrEmpty(ext))
            if ((from f in Instance.SupportedInputFormats
                where "." + f.Item1.ToLower() == ext
                select f).Count() > 0 || ext == ".cda")
                return true;
            return false;
        }

        public List<Tuple<string, string>> SupportedOutputFormats
        {
            get { return (from man in managers where man.Value.CanWrite select man.Value.SupportedFormat).ToList(); }
        }

        public void RemoveTempWavFile(string fullPath)
        {
            // Every registered manager is asked, because the path alone does not say which manager
            // created a temp file for it.
            foreach (KeyValuePair<string, ITempWavManager> kv in managers)
                kv.Value.RemoveTempWav(fullPath);            
        }

        public void ClearTemFolder()
        {            
            FileUtils.DeleteFiles(DSHelpers.GetTempFolder(), "*.tmp");
        }

    }
}
