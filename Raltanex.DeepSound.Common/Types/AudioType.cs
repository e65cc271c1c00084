/*
 * Defines a fixed set of six audio formats, each with a numeric Code, an extension, a description
 * and an icon, all built once in the static constructor. Equality through Equals, == and != looks
 * at Code alone. FromFile maps a file name to the matching instance by its extension.
 */
using Raltanex.DeepSound.Common.Properties;
using Raltanex.WPFUtils;
using System;

namespace Raltanex.DeepSound.Common.Types
{
    /// <summary>
    /// Because this is a struct, assigning an instance to a variable copies it, so setting a
    /// property on that copy leaves the static field unchanged.
    /// </summary>
    public struct AudioType
    {
        public static AudioType WAV;
        public static AudioType FLAC;
        public static AudioType WMA;
        public static AudioType MP3;
        public static AudioType APE;
        public static AudioType CDA;

        public System.Windows.Media.ImageSource Icon { get; set; }
        
        /// <summary>
        /// The resource images are converted once here; if any conversion throws, the type
        /// initializer fails and every later use of AudioType throws TypeInitializationException.
        /// </summary>
        static AudioType()
        {
            WAV = new AudioType
            {
                Code = 1,
                Extension = ".wav",
                Decription = "Waveform Audio File Format (.wav)",
                Icon = WPFHelpers.ImageToBitmapImage(Resources.WavFile)
            };

            FLAC = new AudioType { Code = 2, Extension = ".flac", Decription = "Free Lossless Audio Codec (.flac)", Icon = WPFHelpers.ImageToBitmapImage(Resources.FlacFile2) };

            WMA = new AudioType { Code = 3, Extension = ".wma", Decription = "Windows media audio lossless (.wma)", Icon = WPFHelpers.ImageToBitmapImage(Resources.WmaFile2) };

            MP3 = new AudioType { Code = 4, Extension = ".mp3", Decription = "MPEG audio layer-3 (.mp3)", Icon = WPFHelpers.ImageToBitmapImage(Resources.Mp3File3) };

            APE = new AudioType { Code = 5, Extension = ".ape", Decription = "Monkey's Audio (.ape)", Icon = WPFHelpers.ImageToBitmapImage(Resources.ApeFile) };

            CDA = new AudioType { Code = 6, Extension = ".cda", Decription = "CD Audio (.cda)", Icon = WPFHelpers.ImageToBitmapImage(Resources.Cd) };
        }       

        public override bool Equals(object obj)
        {
            // Two instances with the same Code are equal even when their extension, description or
            // icon differ.
            if (obj is AudioType)
                return (((AudioType)obj).Code == this.Code);
            else
                return false;
        }
        public static bool operator ==(AudioType a, AudioType b)
        {
            return a.Code == b.Code;
        }
        public static bool operator !=(AudioType a, AudioType b)
        {
            return (a.Code != b.Code);
        }

        public int Code { get; set; }
        public string Decription { get; set; }
        public string Extension { get; set; }

        public static AudioType FromFile(string file)
        {
            // The extension is lowercased first, so "A.MP3" matches ".mp3"; any other extension,
            // or none at all, reaches the NotSupportedException.
            switch (System.IO.Path.GetExtension(file).ToLower())
            {
                case ".wav":
                    return WAV;
                case ".flac":
                    return FLAC;
                case ".wma":
                    return WMA;
                case ".mp3":
                    return MP3;
                case ".ape":
                    return APE;
                case ".cda":
                    return CDA;
            }
            throw new NotSupportedException("This file type is not supported.");
        }

        /// <summary>
        /// Returns the description, for example "CD Audio (.cda)" for CDA, which WPF lists then
        /// display without a template.
        /// </summary>
        public override string ToString()
        {
            return this.Decription;
        }
    }
}
