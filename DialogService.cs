/*
 * Implements IDialogService by passing every argument straight to MessageBox.Show.
 */
using System.Windows.Forms;

namespace D2_Conversion
{
    public class DialogService : IDialogService
    {
        #region IDialogService Members

        public void ShowMessageBox(string text, string caption, MessageBoxButtons button, MessageBoxIcon icon)
        {
            MessageBox.Show(text,caption,button,icon);
        }

        #endregion
    }
}
