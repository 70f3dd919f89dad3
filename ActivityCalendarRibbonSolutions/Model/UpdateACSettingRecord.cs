namespace ActivityCalendarRibbonSolutions.Model
{
    /// <summary>
    /// Item type of the view model's list of settings records to update.
    /// </summary>
    public class UpdateACSettingRecord
    {
    }
}
