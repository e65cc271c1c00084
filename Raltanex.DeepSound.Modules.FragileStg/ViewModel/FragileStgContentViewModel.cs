/*
 * Manages the carrier and secret-file lists for this module. Each added carrier becomes a temp WAV
 * through TempWavFactory, is checked with Coder.ReadTag, and its temp path is remembered in
 * tempWavFiles. Encode builds a Coder over the selected carrier's temp WAV and opens
 * EncoderWindow. Extract decodes that same temp WAV into ModuleManager.OutputFolder. Errors are
 * shown as message boxes rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.DeepSound.Common.Modules;
using Raltanex.DeepSound.Common.TempWav;
using Raltanex.DeepSound.Common.Types;
using Raltanex.DeepSound.Modules.FragileStg.Properties;
using Raltanex.DeepSound.Modules.FragileStg.View;
using Raltanex.DeepSound.Steganography.Fragile;
using Raltanex.Utils.Exceptions;
using Raltanex.WPFUtils.Dialogs;

namespace Raltanex.DeepSound.Modules.FragileStg.ViewModel
{
    public class FragileStgContentViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept as fields, so the same dialogs are reused on every call.
        /// </summary>
        private readonly OpenFileDialog carrierFileDialog = new OpenFileDialog { Multiselect = true };
        private readonly OpenFileDialog secretFileDialog = new OpenFileDialog { Multiselect = true };

        /// <summary>
        /// The temp WAV that each carrier became, which the coder reads.
        /// </summary>
        private readonly Dictionary<FileDetail, string> tempWavFiles = new Dictionary<FileDetail, string>();

        public ObservableCollection<FileDetail> CarrierFiles { get; } = new ObservableCollection<FileDetail>();
        public ObservableCollection<string> SecretFiles { get; } = new ObservableCollection<string>();
        /// <summary>
        /// Encode and Extract read this and look it up in tempWavFiles.
        /// </summary>
        public FileDetail SelectedCarrierFile { get; set; }

        #region Translate Help
        /// <summary>
        /// Exposes resource strings for binding in the view.
        /// </summary>
        public string T058 => Resources.T058;
        public string T059 => Resources.T059;
        public string T060 => Resources.T060;
        public string T061 => Resources.T061;
        public string T062 => Resources.T062;
        public string T063 => Resources.T063;
        public string T064 => Resources.T064;
        public string T065 => Resources.T065;
        public string T066 => Resources.T066;
        #endregion

        public FragileStgContentViewModel()
        {
            // Joins the input extensions into one pattern for the filter text. Example: "wav" and
            // "flac" give "*.wav;*.flac".
            carrierFileDialog.Filter = string.Format(Resources.T067,
                string.Join(";", TempWavFactory.Instance.SupportedInputFormats.Select(format => "*." + format.Item1)));
        }

        public void AddCarrierFiles()
        {
            if (carrierFileDialog.ShowDialog() != true)
                return;
            foreach (string file in carrierFileDialog.FileNames)
            {
                try
                {
                    FileDetail carrier = new FileDetail(file);
                    // The manager is picked by the file being added.
                    ITempWavManager manager = TempWavFactory.Instance[file];
                    string tempWav;
                    if (carrier.AType == AudioType.CDA)
                    {
                        // A CD track is read as a stream with no progress handler. Only the
                        // FileStream's Name is kept, and the stream is disposed before the coder
                        // opens the file. A stream that is not a FileStream fails the cast, and
                        // the catch below reports it.
                        using (FileStream stream = (FileStream)manager.ToTempStream(file, null))
                            tempWav = stream.Name;
                    }
                    else
                    {
                        tempWav = manager.ToTempWav(file);
                    }
                    // Null for a carrier with no tag.
                    carrier.CarrierVersion = Coder.ReadTag(tempWav);
                    // Recorded before the carrier is listed. If anything earlier throws, the
                    // carrier is in neither collection.
                    tempWavFiles[carrier] = tempWav;
                    CarrierFiles.Add(carrier);
                }
                catch (Exception ex)
                {
                    // Each failing file is reported on its own, and the remaining files are still
                    // added.
                    MessageBoxWPF.ShowError(ModuleManager.MainWindow, MessageBoxButton.OK, ex.Message);
                }
            }
        }

        public void AddSecretFiles()
        {
            if (secretFileDialog.ShowDialog() == true)
            {
                foreach (string file in secretFileDialog.FileNames)
                    SecretFiles.Add(file);
            }
        }

        public void Encode()
        {
            // Needs both a selected carrier and at least one secret file.
            if (SelectedCarrierFile == null || SecretFiles.Count == 0)
            {
                MessageBoxWPF.ShowInfo(ModuleManager.MainWindow, MessageBoxButton.OK, Resources.T070);
                return;
            }
            // The coder reads the temp WAV, while OriginalBaseFile keeps the path the user chose.
            Coder coder = new Coder
            {
                BaseFile = new BaseFile(tempWavFiles[SelectedCarrierFile]),
                OriginalBaseFile = SelectedCarrierFile.FullPath,
            };
            // Copies the secret paths as they are at this moment; later list changes do not reach
            // this coder.
            coder.BaseFile.InnerFiles.AddRange(SecretFiles);
            // Modal: returns only when the encoder window closes.
            new EncoderWindow(coder) { Owner = ModuleManager.MainWindow }.ShowDialog();
        }

        public void Extract(string password)
        {
            // Only carriers flagged as tagged can be extracted.
            if (SelectedCarrierFile == null || !SelectedCarrierFile.IsDSC2CarrierFile)
            {
                MessageBoxWPF.ShowWarning(ModuleManager.MainWindow, MessageBoxButton.OK, Resources.T072);
                return;
            }
            try
            {
                // The password goes to KeyUnicode. It is used only when the carrier's header says
                // encrypted.
                List<string> files = new Coder { KeyUnicode = password }
                    .DecodeFilesFromWav(tempWavFiles[SelectedCarrierFile], ModuleManager.OutputFolder);
                // Reports how many files were written and where.
                MessageBoxWPF.ShowInfoFormat(ModuleManager.MainWindow, MessageBoxButton.OK, Resources.T068, files.Count, ModuleManager.OutputFolder);
            }
            catch (NoticeException ex)
            {
                // Expected stops such as a wrong password appear as warnings. Anything else
                // appears as an error.
                MessageBoxWPF.ShowWarning(ModuleManager.MainWindow, MessageBoxButton.OK, ex.Message);
            }
            catch (Exception ex)
            {
                MessageBoxWPF.ShowError(ModuleManager.MainWindow, MessageBoxButton.OK, ex.Message);
            }
        }
    }
}
