/*
 * Wraps one file path as a bindable row. The constructor reads the name, directory and size
 * through FileInfo once and detects the audio type. Only CarrierVersion raises change
 * notifications, and it maps a raw carrier tag to display text.
 */
using Raltanex.DeepSound.Common.Helpers;
using System.IO;

namespace Raltanex.DeepSound.Modules.FragileStg.ViewModel
{
    public class FileDetail : ViewModelBase
    {
        public FileDetail(string fullPath)
        {
            FileInfo fi = new FileInfo(fullPath);

            FullPath = fi.FullName;
            FileName = fi.Name;
            Dir = fi.DirectoryName;
            // Extensions are compared lower-cased, so ".CDA" also gets "-" instead of a size.
            if (fi.Extension.ToLower() == ".cda")
                SizeMB = "-";
            else
            {
                // For example, 52,429 bytes is about 0.05 MB and shows " < 0.1 MB", while
                // 5,242,880 bytes shows "5.0 MB". Length throws if the file does not exist.
                if (fi.Length / 1024f / 1024f < 0.1f)
                    SizeMB = " < 0.1 MB";
                else
                    SizeMB = $"{(fi.Length / 1024f / 1024f):F1} MB";
            }
            AType = Common.Types.AudioType.FromFile(fullPath);
        }

        public string CarrierVersion
        {
            get { 
                // A null or unrecognised tag shows "-".
                switch(carrierVersion)
                { 
                    case "DSCF":
                        return "v1 (2015)";
                    case "DSC2":
                        return "v2 (2024)";
                    default:
                        return "-";
                }
            }
            // The setter takes the raw tag while the getter returns display text, so assigning the
            // getter's result back yields "-".
            set
            {
                carrierVersion = value;
                RaisePropertyChanged(nameof(CarrierVersion));
            }
        }
        /// <summary>
        /// Stays null until a tag is assigned.
        /// </summary>
        private string carrierVersion = null;
        /// <summary>
        /// Compares the raw tag, not the display text returned by CarrierVersion.
        /// </summary>
        public bool IsDSC2CarrierFile => carrierVersion == "DSC2";  

        public string FullPath { get; set; }
        public string FileName { get; set; }
        public string Dir { get; set; }
        public string SizeMB { get; set; }
        public Common.Types.AudioType AType { get; set; }

        public override string ToString()
        {
            return this.FullPath;
        }
    }
}
