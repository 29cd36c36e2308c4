// Plain stand-in for WPF's message box, which Mono does not have; used on every OS but Windows.
namespace System.Windows
{
    /// <summary>
    /// Writes the text of the message to the console instead of showing a window.
    /// </summary>
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
        }
    }
}
