/*
 * View model for a WPF dialog that writes a Coder's inner files into a WAV and then converts it to
 * a chosen output format. The constructor takes the Coder, subscribes to its per-element event and
 * works out a fixed progress step from the estimated element count. CanEncode checks the password
 * fields and reports problems through PasswordError. EncodeFiles does no password check of its
 * own: it configures the coder, picks the output path, then runs encoding and conversion on a
 * background task, returning to the UI thread through the dispatcher to report and close the
 * window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.DeepSound.Common.TempWav;
using Raltanex.WPFUtils.Dialogs;
using Raltanex.DeepSound.Steganography.Fragile;
using Raltanex.Utils;
using System.Threading.Tasks;
using Raltanex.DeepSound.Common.Modules;

namespace Raltanex.DeepSound.Modules.FragileStg.ViewModel
{
    public class EncoderViewModel : ViewModelBase
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so EncodeFiles needs the
        /// constructor that takes a Coder.
        /// </summary>
        private Coder coder = null;
        /// <summary>
        /// Amount added to CurrentProgress on each element event; it is 0 when the estimate threw,
        /// and 100 when the estimate rounded down to zero elements.
        /// </summary>
        private double increment = 0;
        private const int CN_PROGRESS_MAX = 100;
        private double _currentProgress;

        private bool encryptChecked = false;

        private string passwordError = null;
        private bool isWindowEnabled = true;

        public List<Tuple<string, string>> SupportedOutputFormats
        {
            get
            {
                return TempWavFactory.Instance.SupportedOutputFormats;
            }
        }

        public string OutputFolder
        {
            get { return ModuleManager.OutputFolder; }
        }

        /// <summary>
        /// Index into SupportedOutputFormats, loaded from settings in the constructor and saved
        /// back only after an encode succeeds.
        /// </summary>
        public int SelectedOutputFormatIndex
        {
            get;
            set;
        }

        public double CurrentProgress
        {
            get { return _currentProgress; }
            set 
            { 
                _currentProgress = value;
                RaisePropertyChanged("CurrentProgress");
            }
        }
 

        public bool EncryptChecked
        {
            get { return encryptChecked; }
            set
            {
                // Switching encryption on or off clears any earlier password message, which also
                // hides it.
                encryptChecked = value;
                PasswordError = string.Empty;
                RaisePropertyChanged("EncryptChecked");
            }
        }

        public bool IsWindowEnabled
        {
            get { return isWindowEnabled; }
            set
            {
                isWindowEnabled = value;
                RaisePropertyChanged("IsWindowEnabled");
            }
        }
        public string PasswordError
        {
            get { return passwordError; }
            set
            {
                passwordError = value;
                RaisePropertyChanged("PasswordError");
                // IsPasswordErrorVisible is derived from PasswordError, so bindings to it must be
                // told it changed too.
                RaisePropertyChanged("IsPasswordErrorVisible");
            }
        }
        public Visibility IsPasswordErrorVisible
        {
            get
            {
                if (!string.IsNullOrEmpty(PasswordError))
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public string T050
        {
            get {return Properties.Resources.T050; }
        }        
        public string T051
        {
            get {return Properties.Resources.T051; }
        }
        public string T052
        {
            get {return Properties.Resources.T052; }
        }
        public string T053
        {
            get {return Properties.Resources.T053; }
        }
        public string T054
        {
            get {return Properties.Resources.T054; }
        }
        public string T055
        {
            get {return Properties.Resources.T055; }
        }
        public string T056
        {
            get { return Properties.Resources.T056; }
        }



        public EncoderViewModel()
        {
        }

        public EncoderViewModel(Coder coder)
        {
            CurrentProgress = 0;
            this.coder = coder;
            coder.OnEncodedElement += coder_OnEncodedElement;
            
            SelectedOutputFormatIndex = Properties.Settings.Default.CurrentOutputFileTypeIndex;

            try
            {
                // Estimated number of encoded elements: hidden data size divided by the bytes each
                // element carries. Each element event adds an equal share of 100, e.g. 1000
                // elements give an increment of 0.1.
                int size = (int)(coder.BaseFile.InnerFilesSize / (coder.BuffSize / (int)coder.EncodeQualityMode));

                // For example, if the hidden data is smaller than one element's payload, size is
                // 0, so the first element event fills the bar.
                if(size == 0)
                    increment = CN_PROGRESS_MAX;
                else
                    increment = (double)CN_PROGRESS_MAX / size;
            }
            catch 
            {
                // Any failure in the estimate leaves the bar at 0 for the whole encode instead of
                // stopping construction.
                increment = 0;
            }
        }

        public bool CanEncode(string pwd1, string pwd2)
        {
            // Passwords are checked only when encryption is on. One empty field and one filled
            // field fall through to the mismatch branch, e.g. "abc" and "" give T057.
            if (EncryptChecked && string.IsNullOrEmpty(pwd1) && string.IsNullOrEmpty(pwd2))
            {
                PasswordError = Properties.Resources.T007;
                return false;
            }
            else if (EncryptChecked && pwd1 != pwd2)
            {
                PasswordError = Properties.Resources.T057;
                return false;
            }

            PasswordError = string.Empty;
            return true;
        }

        /// <summary>
        /// pwd1 is used only when encryption is checked; with encryption off, any earlier key on
        /// the coder is left as it is.
        /// </summary>
        public void EncodeFiles(Window window, string pwd1)
        {
            coder.Encrypt = EncryptChecked;
            string outputExtension = string.Empty;
            string resultFile = string.Empty;
             

            if (EncryptChecked)
                coder.KeyUnicode = pwd1;
            

            if(coder.BaseFile != null)
                resultFile = Path.Combine(OutputFolder, Path.ChangeExtension(Path.GetFileName(coder.OriginalBaseFile), SupportedOutputFormats[SelectedOutputFormatIndex].Item1));
             
            resultFile = FileUtils.GetUniqueFileNameWithoutExtension(resultFile);
            // Lowercased so ".WAV" matches the comparison below and is looked up in the factory
            // under the same key.
            outputExtension = Path.GetExtension(resultFile).ToLower();

            if (outputExtension != ".wav")
            {
                // For example, for song.mp3 the coder writes song.tmp, and that path is then
                // passed to the factory entry registered for ".mp3".
                coder.EncoderOutputFilePath = Path.ChangeExtension(resultFile, ".tmp");
            }
            else
            {
                coder.EncoderOutputFilePath = resultFile;
            }


            Task t = new Task(() =>
            {
                try
                {
                    IsWindowEnabled = false;

                    coder.EncodeFilesToWav();
                    TempWavFactory.Instance[outputExtension].FromTempWav(coder.EncoderOutputFilePath);

                    // Reached only if encoding and conversion did not throw, so a failed run keeps
                    // the earlier saved format.
                    Properties.Settings.Default.CurrentOutputFileTypeIndex = SelectedOutputFormatIndex;
                    Properties.Settings.Default.Save();

                    // The message box has to be shown on the UI thread, so it goes through the
                    // dispatcher.
                    Application.Current.Dispatcher.Invoke(() => MessageBoxWPF.ShowInfo(ModuleManager.MainWindow, System.Windows.MessageBoxButton.OK, string.Format(Properties.Resources.T071, resultFile)));

                }
                catch (Exception ex)
                {
                    // Rethrows on the UI thread so the failure reaches the application's
                    // dispatcher-level handling rather than being lost in the task. The Delegate
                    // overload is used because Invoke(Action) hands the exception back to this task.
                    Application.Current.Dispatcher.Invoke(new Action(() => { throw ex; }), new object[0]);
                }
                finally
                {
                    // Runs after both success and failure, so the window is always re-enabled and
                    // closed with DialogResult true. Setting DialogResult is only valid on a
                    // window opened with ShowDialog.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        IsWindowEnabled = true;
                        window.DialogResult = true;
                        window.Close();
                    });
                }
            });
            t.Start();
        }

        public void coder_OnEncodedElement(object sender, EventArgs e)
        {
            // Raised once per encoded element. The element count is estimated, so the total can end
            // a little away from 100.
            CurrentProgress += increment;
        }
    }
}
