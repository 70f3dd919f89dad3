// The host's part of the settings page: on one thread that service events come back on, as on
// the page's UI thread, it points the page at the organization, creates its view model and, once
// the calls have settled, prints what the page shows.
using System;
using System.Linq;
using Page = ActivityCalendarRibbonSolutions.ViewModel.ActivityCalendarRibbonSolutions;
using LANTEBEX.CRM;
using Nito.AsyncEx;

if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- <organization base address, e.g. http://127.0.0.1:5555>");
    return 1;
}
ServerUtility.ServiceUrl = args[0];
Page page = null;
AsyncContext.Run(() => page = new Page());
if (page.ShowlicenceIndicator)
{
    Console.WriteLine("Activity Calendar is not licensed for this organization.");
}
else
{
    Console.WriteLine("Existing entities: " + string.Join(", ", page.ListboxCollection.Select(i => i.Value)));
    Console.WriteLine("Entities offered: " + string.Join(", ", page.ComboboxItems.Select(i => i.Value)));
}
return 0;
