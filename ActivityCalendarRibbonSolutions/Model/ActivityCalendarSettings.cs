using System;

namespace ActivityCalendarRibbonSolutions.Model
{
    /// <summary>
    /// One mtcac_activitycalendarsettings record: the entity's logical name, its button locations
    /// and its ticked relations.
    /// </summary>
    public class ActivityCalendarSettings
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string OnetoNRelation { get; set; }
        public string NtoOneRelation { get; set; }
        public bool IsForm { get; set; }
        public bool IsHome { get; set; }
        public bool IsSubGrid { get; set; }
    }
}
