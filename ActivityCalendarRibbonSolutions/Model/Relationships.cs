using System.Collections.ObjectModel;

namespace ActivityCalendarRibbonSolutions.Model
{
    /// <summary>
    /// A related entity with the lookup attributes that join it to the selected entity.
    /// </summary>
    public class Relationships
    {
        public string Entityname { get; set; }

        public ObservableCollection<RelatAttributes> AttributesColl { get; set; }
    }
}
