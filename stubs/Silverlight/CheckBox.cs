// Stand-in for Silverlight's System.Windows.Controls.CheckBox: only the state that the view
// model reads from the check box handed to its command.
namespace System.Windows.Controls
{
    public class CheckBox
    {
        public object Content { get; set; }

        public bool? IsChecked { get; set; }
    }
}
