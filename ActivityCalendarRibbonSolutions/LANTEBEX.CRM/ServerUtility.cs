using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LANTEBEX.CRM
{
    public static class ServerUtility
    {
        /// <summary>
        /// The organization's base address, set by the host that shows the page.
        /// </summary>
        public static string ServiceUrl { get; set; }

        public static ObservableCollection<T> ToObservableCollection<T>(IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }
    }
}
