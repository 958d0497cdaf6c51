// Stand-in for WPF's System.Windows.MessageBox (PresentationFramework), which Mono does not ship:
// only the member the plug-in calls, shown through a WinForms message box.
namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            System.Windows.Forms.MessageBox.Show(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
