// Stand-in for Silverlight's System.Windows.MessageBox: no window here, the text goes to
// standard output.
namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageText)
        {
            Console.WriteLine(messageText);
        }
    }
}
