/*
 * Base for bindable objects: NotifyPropertyChanged raises PropertyChanged with the given property
 * name, and does nothing while no handler is attached.
 */
using System.ComponentModel;

namespace ActivityCalendarRibbonSolutions
{
    /// <summary>
    /// Raises PropertyChanged for the page's bindings.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
