/*
 * Holds the state behind the converter screen: the list of audio files, the chosen output format
 * kept in user settings, and the convert button's text and tooltip. Files arrive from an open-file
 * dialog filtered to the decompressable formats or from drag-and-drop, and each one becomes an
 * AudioFileDetail row. ConvertFiles asks for confirmation, then starts a background thread. That
 * thread decompresses each file and recompresses it into the output folder through
 * ConverterCompressFactory, updating each row's progress text. Calling ConvertFiles again during a
 * run stops it by clearing IsConverting, which the worker checks after every buffer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.DeepSound.Common.Modules;
using Raltanex.DeepSound.Common.Types;
using Raltanex.DeepSound.Modules.Converter.Properties;
using Raltanex.MediaLib.Wave;
using Raltanex.Utils;
using Raltanex.Utils.Exceptions;
using Raltanex.WPFUtils.Dialogs;
using Microsoft.Win32;
using System.Threading;

namespace Raltanex.DeepSound.Modules.Converter.ViewModel
{
    /// <summary>
    /// One row of the file list. Only ProgressText raises change notices, so it is the only field
    /// whose later changes reach the view.
    /// </summary>
    public class AudioFileDetail : ViewModelBase
    {
        public string Extension { get; set; }
        public string FileName { get; set; }
        public string FullPath { get; set; }
        public string Directory { get; set; }
        public string SizeMB { get; set; }
        public AudioType AType { get; set; }

        private string progressText;
        public string ProgressText
        {
            get => progressText;
            set { progressText = value; RaisePropertyChanged(nameof(ProgressText)); }
        }
    }
    public class ConverterContentViewModel : ViewModelBase
    {
        private ICompressFactory compressFactory;
        private bool isConverting = false;
        public List<AudioType> SupportedOutputFormats => compressFactory.SupportedCompressFormats;
        /// <summary>
        /// Index into SupportedOutputFormats. It is written to user settings and saved on every
        /// change, so the choice persists between runs, and ConvertFiles reads it to pick the
        /// target format.
        /// </summary>
        public int SelectedOutputFormatIndex
        {
            get => Settings.Default.OutputFormatSelectedIndex;
            set
            {
                Settings.Default.OutputFormatSelectedIndex = value;
                Settings.Default.Save();
                RaisePropertyChanged(nameof(SelectedOutputFormatIndex));
            }
        }
        /// <summary>
        /// Setting the flag also notifies IsConvertingNegation and IsContextmenuVisible, which are
        /// computed from it and have no setters.
        /// </summary>
        public bool IsConverting
        {
            get => isConverting;
            set
            {
                isConverting = value;
                RaisePropertyChanged(nameof(IsConverting));
                RaisePropertyChanged(nameof(IsConvertingNegation));
                RaisePropertyChanged(nameof(IsContextmenuVisible));
            }
        }
        public bool IsConvertingNegation
        {
            get => !IsConverting;
        }
        public Visibility IsContextmenuVisible
        {
            get => IsConverting ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// Computed from AudioFiles, so AddFiles and RemoveSelectedFiles raise its change notice
        /// themselves after changing the list.
        /// </summary>
        public bool IsConvertButtonEnabled
        {
            get => AudioFiles.Count > 0;
        }
        public string convertButtonText;
        public string ConvertButtonText
        {
            get => convertButtonText;
            set { convertButtonText = value; RaisePropertyChanged(nameof(ConvertButtonText)); }
        }
        public string convertButtonToltip;
        public string ConvertButtonToltip
        {
            get => convertButtonToltip;
            set { convertButtonToltip = value; RaisePropertyChanged(nameof(ConvertButtonToltip)); }
        }
        public ObservableCollection<AudioFileDetail> AudioFiles { get; set; }

        #region Translate Help
        public string T002
        {
            get => Resources.T002;
        }
        public string T003
        {
            get => Resources.T003;
        }
        public string T004
        {
            get => Resources.T004;
        }
        public string T005
        {
            get => Resources.T005;
        }
        public string T014
        {
            get => Resources.T014;
        }
        public string T015
        {
            get => Resources.T015;
        }
        public string T016
        {
            get => Resources.T016;
        }
        public string T017
        {
            get => Resources.T017;
        }
        public string T018
        {
            get => Resources.T018;
        }
        public string T019
        {
            get => Resources.T019;
        }
        public string T020
        {
            get => Resources.T020;
        }
        #endregion

        OpenFileDialog openFileDialog = new OpenFileDialog();
        public ConverterContentViewModel()
        {
            ConvertButtonText = Resources.T016;
            ConvertButtonToltip = Resources.T017;
            compressFactory = new ConverterCompressFactory();
            openFileDialog.Multiselect = true;
            string semicolonPatterns = "";
            string commaPatterns = "";
            foreach (var audioType in compressFactory.SupportedDecompressFormats)
            {
                commaPatterns += $"*{audioType.Extension},";
                semicolonPatterns += $"*{audioType.Extension};";
            }
            // The trailing separator is cut from both pattern lists before they fill
            // Resources.T001. For example, extensions .wav and .mp3 give "*.wav,*.mp3" and
            // "*.wav;*.mp3".
            openFileDialog.Filter = String.Format(Resources.T001,
                                        commaPatterns.Remove(commaPatterns.Length - 1, 1), semicolonPatterns.Remove(semicolonPatterns.Length - 1, 1));
            AudioFiles = new ObservableCollection<AudioFileDetail>();
        }

        /// <summary>
        /// Compares the lowercased extension, dot included, so "Song.WAV" is accepted when a
        /// decompress format has the extension ".wav".
        /// </summary>
        public bool IsAcceptedFile(string file) =>
            compressFactory.SupportedDecompressFormats.Where(audioType => audioType.Extension == Path.GetExtension(file).ToLower()).Count() > 0;

        public void AddFiles()
        {
            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                AddFiles(openFileDialog.FileNames);
            }
        }

        /// <summary>
        /// Each path becomes a new row, with no duplicate check, so the same file added twice is
        /// listed twice. Extension keeps the text after the dot. SizeMB shows one decimal:
        /// 3,145,728 bytes gives "3.0 MB", while 52,428 bytes falls under 0.1 MB and shows " &lt;
        /// 0.1 MB".
        /// </summary>
        public void AddFiles(string[] files)
        {
            foreach (var f in files)
            {
                var extension = Path.GetExtension(f).Remove(0, 1);
                var fileInfo = new FileInfo(f);
                AudioFiles.Add(new AudioFileDetail()
                {
                    FullPath = fileInfo.FullName,
                    FileName = fileInfo.Name,
                    Directory = fileInfo.DirectoryName,
                    Extension = extension,
                    SizeMB = fileInfo.Length / 1024f / 1024f < 0.1f ?
                                " < 0.1 MB" : $"{fileInfo.Length / 1024f / 1024f:F1} MB",
                    ProgressText = "0%",
                    AType = AudioType.FromFile(fileInfo.FullName)
                });
            }
            RaisePropertyChanged(nameof(IsConvertButtonEnabled));
        }

        public void RemoveSelectedFiles(System.Collections.IList itemsToRemove)
        {
            // Removal is ignored during a conversion, because the worker thread is enumerating
            // AudioFiles at that time.
            if (!IsConverting)
            {
                // Walks from the end. When the list is the ListView's SelectedItems, each removal
                // from AudioFiles also drops that item from the list, and counting down keeps the
                // remaining indexes valid.
                for (var i = itemsToRemove.Count - 1; i >= 0; --i)
                {
                    AudioFiles.Remove(itemsToRemove[i] as AudioFileDetail);
                }
                RaisePropertyChanged(nameof(IsConvertButtonEnabled));
            }
        }
        /// <summary>
        /// Switches the button text and tooltip between the running and idle resource strings and
        /// sets IsConverting. It is called from both the UI thread and the worker thread.
        /// </summary>
        private void SetConvertState(bool enable)
        {
            if (enable)
            {
                ConvertButtonText = Resources.T008;
                ConvertButtonToltip = Resources.T021;
                IsConverting = true;
            }
            else
            {
                ConvertButtonText = Resources.T016;
                ConvertButtonToltip = Resources.T017;
                IsConverting = false;
            }

        }

        public void ConvertFiles()
        {
            // During a conversion this call only clears the flag. The worker sees it after its
            // next buffer, marks that file with Resources.T012 and throws a NoticeException to end
            // the run.
            if (IsConverting)
            {
                SetConvertState(false);
            }
            else
            {
                // The question shows the file count and the selected output format; declining
                // returns before any thread starts.
                var result = MessageBoxWPF.ShowQuestion(
                    Application.Current.MainWindow, MessageBoxButton.OKCancel,
                    String.Format(Resources.T006, AudioFiles.Count, SupportedOutputFormats[SelectedOutputFormatIndex]));
                if (result == false)
                {
                    return;
                }

                // The worker runs the whole batch. outputFilePath holds the file currently being
                // written, so the catch block deletes only that partly written file and leaves
                // finished outputs in place.
                Thread thread = new Thread(() =>
                {
                    var outputFilePath = "";
                    try
                    {
                        SetConvertState(true);
                        Stopwatch stopWatch = Stopwatch.StartNew();

                        //Clear old progress text
                        foreach (var item in AudioFiles)
                        {
                            item.ProgressText = "0%";
                        }

                        foreach (var audioFile in AudioFiles)
                        {
                            var inputFilePath = audioFile.FullPath;
                            // Example: an OutputFolder of C:\Out, a file named song.flac and a
                            // target extension of .mp3 give C:\Out\song.mp3, which then passes
                            // through FileUtils.GetUniqueFileName.
                            outputFilePath = Path.Combine(ModuleManager.OutputFolder, audioFile.FileName);
                            outputFilePath = Path.ChangeExtension(outputFilePath,
                                                SupportedOutputFormats[SelectedOutputFormatIndex].Extension);
                            outputFilePath = FileUtils.GetUniqueFileName(outputFilePath);

                            if (audioFile.AType == AudioType.CDA)
                                audioFile.ProgressText = Resources.T022;

                            using (var readerStream = compressFactory.GetDecompressorReader(inputFilePath))
                            using (var writerStream = compressFactory.GetCompressorWriter(outputFilePath, readerStream))
                            {
                                // Sized as 1024 whole sample frames; for example, a BlockAlign of
                                // 4, as in 16-bit stereo, gives a 4096-byte buffer.
                                var audioBuffer = new byte[readerStream.Format.BlockAlign * 1024];

                                int count = 0;
                                int progressValue = 0;
                                int readCount = 0;
                                // Progress is stepped in 5% increments up to 100%, one per divideStep reads.
                                // Example: 20,480,000 bytes with a 4096-byte buffer gives 5000
                                // reads, so divideStep is 250. Math.Max keeps it at least 1 so the
                                // modulo never divides by zero on files shorter than 20 buffers.
                                int divideStep = Math.Max(1, (int)(readerStream.Length / audioBuffer.Length / 20)); // Implies 5% increment at every step.
                                while ((count = readerStream.Read(audioBuffer, 0, audioBuffer.Length)) > 0)
                                {
                                    writerStream.Write(audioBuffer, 0, count);

                                    readCount++;

                                    if ((readCount % divideStep) == 0)
                                    {
                                        progressValue = Math.Min(progressValue + 5, 100);
                                        audioFile.ProgressText = $"{progressValue}%";
                                    }

                                    // Checked after each write, so a stop takes effect within one
                                    // buffer of the request.
                                    if (IsConverting == false)
                                    {
                                        audioFile.ProgressText = Resources.T012;
                                        throw new NoticeException(Resources.T007);
                                    }
                                }
                            }
                        }

                        stopWatch.Stop();

                        // Show Successfull conversion message
                        Application.Current.Dispatcher.Invoke(() =>
                            MessageBoxWPF.ShowInfoFormat(
                                Application.Current.MainWindow, MessageBoxButton.OK,
                                Resources.T013, stopWatch.Elapsed));
                    }
                    catch (Exception ex)
                    {
                        FileUtils.DeleteFileSafe(outputFilePath);
                        // NoticeException marks a user stop and is shown as a warning; any other
                        // failure is shown as an error. Dialogs go through the dispatcher because
                        // this code runs on the worker thread.
                        if (ex is NoticeException)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                                MessageBoxWPF.ShowWarning(
                                            Application.Current.MainWindow, MessageBoxButton.OK, ex.Message));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                                MessageBoxWPF.ShowError(
                                            Application.Current.MainWindow, MessageBoxButton.OK, ex.Message));
                        }
                    }
                    finally
                    {
                        // Runs after success, stop or failure, so the button always returns to its
                        // idle text and IsConverting ends false.
                        SetConvertState(false);
                    }
                });

                // The worker gets an STA apartment and the UI thread's cultures, so the resource
                // strings and formatted numbers it produces match the interface language.
                thread.SetApartmentState(ApartmentState.STA);

                thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                thread.Start();
            }
        }
    }
}
