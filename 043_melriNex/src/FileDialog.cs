using System.Threading;
using System.Windows.Forms;

namespace melriNex
{
    /// <summary>
    /// File system dialogs for the B1 forms, whose events do not arrive on a single-threaded
    /// apartment: each dialog runs on an STA thread of its own and the caller waits for it.
    /// </summary>
    public static class FileDialog
    {
        /// <summary>
        /// The folder the user chose, or an empty string when the dialog was cancelled.
        /// </summary>
        public static string FolderSelect()
        {
            string path = string.Empty;
            Thread thread = new Thread(() =>
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        path = dialog.SelectedPath;
                    }
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return path;
        }
    }
}
