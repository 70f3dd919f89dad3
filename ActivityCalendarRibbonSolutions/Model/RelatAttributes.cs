namespace ActivityCalendarRibbonSolutions.Model
{
    /// <summary>
    /// A lookup attribute of a relation, ticked when it is stored in the settings record.
    /// </summary>
    public class RelatAttributes : BaseViewModel
    {
        public string Attribute { get; set; }

        public bool IsOnetoMany { get; set; }

        private bool ischecked;
        public bool Ischecked
        {
            get { return ischecked; }
            set
            {
                ischecked = value;
                NotifyPropertyChanged("Ischecked");
            }
        }
    }
}
