// Stand-in for the outside SDK (namespace Nova.Windows.Forms), which is not shipped with the
// project: its message box, shown as a plain WinForms message box.
using System.Windows.Forms;

namespace Nova.Windows.Forms
{
    public enum MessageBoxIconType
    {
        None = 0,
        Error = 16,
        Question = 32,
        Warning = 48,
        Information = 64
    }

    public static class CustomMessageBox
    {
        public static DialogResult ShowCustomMessageBox(Form parent, string text, string caption,
            MessageBoxButtons buttons, MessageBoxIconType icon)
        {
            return MessageBox.Show(parent, text, caption, buttons, (MessageBoxIcon)icon);
        }
    }
}
