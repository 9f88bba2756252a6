// Stand-in for WPF's System.Windows.MessageBox, which Mono lacks: shows the message through
// WinForms' MessageBox.
namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Forms.MessageBox.Show(messageBoxText);
        }

        public static void Show(string messageBoxText, string caption)
        {
            Forms.MessageBox.Show(messageBoxText, caption);
        }
    }
}
