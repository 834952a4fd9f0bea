// Stand-in for Microsoft.WindowsAPICodePack.Dialogs: CommonOpenFileDialog hands on to the
// WinForms folder or file dialog.
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class CommonOpenFileDialog
    {
        public string InitialDirectory { get; set; }
        public bool IsFolderPicker { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                // Folder picking uses the older FolderBrowserDialog tree here, while the library
                // shows the Vista common file dialog in folder mode.
                using (var dlg = new FolderBrowserDialog { SelectedPath = InitialDirectory, Description = Title })
                {
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dlg.SelectedPath;
                }
            }
            else
            {
                using (var dlg = new OpenFileDialog { InitialDirectory = InitialDirectory, Title = Title })
                {
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dlg.FileName;
                }
            }
            return CommonFileDialogResult.Ok;
        }
    }
}
