namespace ActivityCalendarRibbonSolutions.Model
{
    /// <summary>
    /// An entity that already has the button: Value is the stored logical name, Key the same name
    /// when the entity is offered.
    /// </summary>
    public class ListBoxItemsModel
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
