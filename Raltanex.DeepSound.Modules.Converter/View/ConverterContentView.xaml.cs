/*
 * Code-behind for the converter screen. It passes button clicks, drag-and-drop, a delete command
 * and keyboard shortcuts to the ConverterContentViewModel held in DataContext. It also stretches
 * the file list's second column to fill spare width. Keys are caught on the main window, so
 * shortcuts reach this view even when it has no focus.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.DeepSound.Common.Modules;
using Raltanex.DeepSound.Modules.Converter.ViewModel;

namespace Raltanex.DeepSound.Modules.Converter.View
{
    public partial class ConverterContentView : UserControl
    {
        public ConverterContentViewModel ViewModel => DataContext as ConverterContentViewModel;

        public ConverterContentView()
        {
            InitializeComponent();
            ModuleManager.MainWindow.PreviewKeyDown += MainWindow_PreviewKeyDown;
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The main window raises this for every key, so shortcuts act only while some module
            // has this view as its main content. F3 needs files in the list, and Escape acts only
            // during a conversion, where calling ConvertFiles stops it.
            if (ModuleManager.Modules.Where(m => m.MainContent.Content == this).Count() > 0)
            {
                if (e.Key == Key.F2 && !ViewModel.IsConverting)
                {
                    ViewModel.AddFiles();
                }
                if (e.Key == Key.F3 && ViewModel.IsConvertButtonEnabled && !ViewModel.IsConverting)
                {
                    ViewModel.ConvertFiles();
                }
                if (e.Key == Key.Escape && ViewModel.IsConverting)
                {
                    ViewModel.ConvertFiles();
                }
            }
        }

        private void BtnOpenFiles_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddFiles();
        }

        private void BtnConvert_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ConvertFiles();
        }

        private void ListViewAudioFiles_Drop(object sender, DragEventArgs e)
        {
            ViewModel.AddFiles((e.Data.GetData(DataFormats.FileDrop) as string[])
                    .Where(file => ViewModel.IsAcceptedFile(file)).ToArray());
        }

        private void ListViewAudioFiles_DragOver(object sender, DragEventArgs e)
        {
            // Dropping is refused unless the data holds file paths and at least one passes
            // IsAcceptedFile; Drop then adds only the accepted paths.
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.FileDrop) &&
                    (e.Data.GetData(DataFormats.FileDrop) as string[])
                    .Where(file => ViewModel.IsAcceptedFile(file)).Count() > 0)
            {

                e.Effects = DragDropEffects.Move;
            }
            e.Handled = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.RemoveSelectedFiles(ListViewAudioFiles.SelectedItems);
        }

        private void ListViewAudioFiles_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resize columns based on width of ListView.
            // NOTE: The second column is set to fill all available empty space of the ListView.

            var listView = sender as ListView;
            var gView = listView.View as GridView;

            // Example: a ListView 800 wide, a first column of 50 and later columns of 100 and 120
            // give 800 - 50 - 80 - 100 - 120 = 450 for column 1. A result of 40 or less leaves the
            // column unchanged.
            var workingWidth = listView.ActualWidth - gView.Columns[0].ActualWidth - 80;

            for (int i = 2; i < gView.Columns.Count; i++)
            {
                workingWidth -= gView.Columns[i].ActualWidth;
            }

            if (workingWidth > 40)
            {
                gView.Columns[1].Width = workingWidth;
            }
        }
    }
}
