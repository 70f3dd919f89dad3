namespace ActivityCalendarRibbonSolutions.Model
{
    /// <summary>
    /// An entity offered in the entities combobox: Key is its logical name, Value its label.
    /// </summary>
    public class ComboBoxItemsModel : BaseViewModel
    {
        public string Key { get; set; }

        public string Value { get; set; }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }
    }
}
