/*
 * These tests drive the activity calendar settings page's view model against an organization
 * running in-process, which each test seeds with settings and solution records. Commands and loads
 * run inside Nito's AsyncContext, so what the page started has finished before the asserts run.
 * The tests then read the effects back in three places: the records left in the organization, the
 * customizations.xml of the package the page keeps in ByteArray, and the message text captured
 * from standard output. Helper methods cover the order the page needs: build it, load the
 * entities, select a listed entity and set the three button locations before a command runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using ActivityCalendarRibbonSolutions.Model;
using LANTEBEX.CRM;
using LANTEBEX.RibbonEditor.CRMService;
using Nito.AsyncEx;
using Xunit;
using Page = ActivityCalendarRibbonSolutions.ViewModel.ActivityCalendarRibbonSolutions;

namespace Tests
{
    /// <summary>
    /// The settings page's view model against the stand-in organization. Each test starts behind
    /// the licence check by calling RetrieveEntites, as its valid branch does.
    /// </summary>
    public sealed class ActivityCalendarRibbonSolutionsTests : IDisposable
    {
        /// <summary>
        /// The unique name that Add is expected to import under; the update and remove tests seed a
        /// solution record with it so that they can check it is deleted or replaced.
        /// </summary>
        private const string Solution = "MTCAC_ActivityCalendarSettings";
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own empty
        /// organization on its own port.
        /// </summary>
        private readonly CrmServerHost server = new CrmServerHost();
        /// <summary>
        /// The page's messages reach standard output through the MessageBox stub, so the tests
        /// assert on this writer; the field below keeps the real output so that Dispose can put it
        /// back.
        /// </summary>
        private readonly StringWriter messages = new StringWriter();
        private readonly TextWriter console = Console.Out;
        private Page page;

        public ActivityCalendarRibbonSolutionsTests()
        {
            // The page reads this static URL when it calls the organization, so it has to be set
            // before Open builds the page.
            ServerUtility.ServiceUrl = server.Url.ToString();
            Console.SetOut(messages);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            server.Dispose();
        }

        /// <summary>
        /// Seeds one settings record per entity: the three location flags and the relation lists.
        /// The lists use the "entity:attribute;" form seen in OpenRelationsOfAccount, and a list
        /// left out is stored as null.
        /// </summary>
        private void Settings(string entity, bool form, bool home, bool subgrid, string oneToMany = null, string manyToOne = null)
        {
            server.Add("mtcac_activitycalendarsettings", ("mtcac_name", entity), ("mtcac_form", form), ("mtcac_homepage", home), ("mtcac_subgrid", subgrid),
                ("mtcac_onetomanyrelations", oneToMany), ("mtcac_manytoonerelations", manyToOne));
        }

        private Entity SettingsOf(string entity)
        {
            // Gives null when no record has that name, which is how the delete tests prove
            // removal. It throws if two records share the name.
            return server.Records("mtcac_activitycalendarsettings").SingleOrDefault(r => (string)r["mtcac_name"] == entity);
        }

        private void Open()
        {
            // AsyncContext.Run returns only after the action and any async void work it started
            // have completed. Construction and loading therefore each finish before the next step
            // runs.
            AsyncContext.Run(() => page = new Page());
            AsyncContext.Run(() => page.RetrieveEntites());
        }

        private void Run(Action action)
        {
            AsyncContext.Run(action);
        }

        private void Select(string entity)
        {
            // Single throws unless exactly one list box entry has this value. The
            // selection-changed command then runs as it would after a click in the list.
            page.ListboxSelected = page.ListboxCollection.Single(i => i.Value == entity);
            Run(() => page.SelctionOnChangeOflistExisted.Execute(null));
        }

        private void Locations(bool form, bool home, bool subgrid)
        {
            // The three flags are the form, the home page grid and the subgrid, in the same order
            // as the settings record's mtcac_form, mtcac_homepage and mtcac_subgrid.
            page.ButtonCreationForm = form;
            page.ButtonCreationHome = home;
            page.ButtonCreationSubGrid = subgrid;
        }

        /// <summary>
        /// The Id of each custom action per entity in the package that the page downloaded.
        /// </summary>
        private ILookup<string, string> Buttons()
        {
            XDocument customizations = CrmServerHost.Part(page.ByteArray, "customizations.xml");
            // Each key is the Name of the one Entity around the action. An entity with no custom
            // action gets no group, so indexing it gives an empty sequence and listing the keys
            // shows only entities that still have a button.
            return customizations.Descendants("CustomAction").ToLookup(a => a.Ancestors("Entity").Single().Element("Name").Value, a => a.Attribute("Id").Value);
        }

        [Fact]
        public void Start_ShowsLicenceMessageAndLoadsNothing()
        {
            // The page is built without calling RetrieveEntites, so only the licence branch has
            // run.
            AsyncContext.Run(() => page = new Page());

            Assert.True(page.ShowlicenceIndicator);
            Assert.Null(page.Entities);
            Assert.Null(page.ComboboxItems);
        }

        [Fact]
        public void Load_ListsOfferedEntitiesAndThoseWithSettings()
        {
            Settings("lead", true, false, false);

            Open();

            // All six offered entities appear by display label, yet the combo box below holds only
            // three of them; lead, which has a record, appears in the list box instead.
            Assert.Equal(new[] { "Account", "Contact", "Facility/Equipment", "Lead", "Queue", "User" }, page.Entities.Select(e => e.DisplayName.UserLocalizedLabel.Label));
            Assert.Equal("lead", page.ListboxCollection.Single().Key);
            Assert.Equal(new[] { "account", "contact", "systemuser" }, page.ComboboxItems.Select(i => i.Key));
            Assert.True(page.ShowDataSettingCompletedIndicatort);
            // After the combo-change command runs, the index picked here is reset to -1.
            page.SelectedIndex = 1;
            Run(() => page.SelctionOnChangeOfComboBox.Execute(null));
            Assert.Equal(-1, page.SelectedIndex);
        }

        [Fact]
        public void Add_ImportsButtonsOfCheckedAndListedEntitiesAndStoresTheirSettings()
        {
            // Lead is not checked, but its stored subgrid flag still gets it a button. Pricelevel
            // has a record but is not among the offered entities.
            Settings("lead", false, false, true);
            Settings("pricelevel", true, false, false);
            Open();
            foreach (ComboBoxItemsModel item in page.ComboboxItems.Where(i => i.Key != "systemuser"))
                item.IsChecked = true;
            Locations(true, true, false);
            page.SolutionDownloadCheckBox = true;
            // This flag is cleared here so that the assert at the end shows Add set it again.
            page.ShowlicenceIndicator = false;

            Run(() => page.AddCommand.Execute(null));

            ILookup<string, string> buttons = Buttons();
            // The order of the two Ids is not asserted, hence the sort: with form and home page
            // chosen, each checked entity gets one form action and one home page grid action.
            Assert.Equal(new[] { "Mscrm.Form.account.MainTab.Collaborate.ActivityCalendarButton.CustomAction", "Mscrm.HomepageGrid.account.MainTab.Collaborate.ActivityCalendarButtonName.CustomAction" }, buttons["Account"].OrderBy(b => b));
            Assert.Equal(2, buttons["Contact"].Count());
            Assert.Equal(new[] { "lead.SubGridcustomActionid" }, buttons["Lead"]);
            Assert.Equal(Solution, server.Records("solution").Single()["uniquename"]);
            foreach (string entity in new[] { "account", "contact" })
            {
                Entity settings = SettingsOf(entity);
                Assert.Equal(new object[] { true, true, false }, new[] { settings["mtcac_form"], settings["mtcac_homepage"], settings["mtcac_subgrid"] });
            }
            // Four records: the two seeded (lead, pricelevel) and the two added (account,
            // contact).
            Assert.Equal(4, server.Records("mtcac_activitycalendarsettings").Length);
            Assert.True(page.ShowlicenceIndicator);
        }

        [Fact]
        public void Add_WithNoLocationOrNoCheckedItem_ShowsMessageAndImportsNothing()
        {
            // Add runs twice: first with an item checked but no location, then with a location but
            // nothing checked. Each run must show its own message and import nothing.
            Open();
            page.ComboboxItems[0].IsChecked = true;

            Run(() => page.AddCommand.Execute(null));
            Locations(true, false, false);
            page.ComboboxItems[0].IsChecked = false;
            Run(() => page.AddCommand.Execute(null));

            Assert.Contains("Please Select Checkbox Where we create Button", messages.ToString());
            Assert.Contains("Check the checkbox of the requried/selected Item from the list of Entities", messages.ToString());
            Assert.Empty(server.Records("solution"));
            Assert.Empty(server.Records("mtcac_activitycalendarsettings"));
        }

        [Fact]
        public void All_TicksThenUnticksEveryItem()
        {
            Open();

            // The command gets the clicked check box itself; content "All" with IsChecked true
            // ticks every item, and false unticks them.
            Run(() => page.MultySelectChk.Execute(new CheckBox { Content = "All", IsChecked = true }));
            Assert.All(page.ComboboxItems, i => Assert.True(i.IsChecked));

            Run(() => page.MultySelectChk.Execute(new CheckBox { Content = "All", IsChecked = false }));
            Assert.All(page.ComboboxItems, i => Assert.False(i.IsChecked));
        }

        [Fact]
        public void SelectExisting_FillsItsStoredLocations()
        {
            Settings("contact", false, false, false);
            // Stored as form true, home page false, subgrid true; selecting lead copies exactly
            // these into the three location flags.
            Settings("lead", true, false, true);
            Open();

            Select("lead");

            Assert.Equal(new[] { true, false, true }, new[] { page.ButtonCreationForm, page.ButtonCreationHome, page.ButtonCreationSubGrid });
        }

        [Fact]
        public void Update_ImportsNewLocationsOfSelectedEntityAndStoresThem()
        {
            // Contact's stored home page button must survive in the package while lead's form
            // button is swapped for a subgrid one.
            Settings("contact", false, true, false);
            Settings("lead", true, false, false);
            Settings("pricelevel", true, false, false);
            Open();
            Select("lead");
            Locations(false, false, true);
            page.SolutionDownloadCheckBox = true;

            Run(() => page.UpdateCommand.Execute(null));

            ILookup<string, string> buttons = Buttons();
            Assert.Equal(new[] { "lead.SubGridcustomActionid" }, buttons["Lead"]);
            Assert.Equal(new[] { "Mscrm.HomepageGrid.contact.MainTab.Collaborate.ActivityCalendarButtonName.CustomAction" }, buttons["Contact"]);
            Entity lead = SettingsOf("lead");
            Assert.Equal(new object[] { false, false, true }, new[] { lead["mtcac_form"], lead["mtcac_homepage"], lead["mtcac_subgrid"] });
        }

        [Fact]
        public void Update_WithNoLocation_DeletesTheSolutionForTheOnlyEntityElseOnlyItsRecord()
        {
            // First case: lead is the only entity with a record, so clearing all its locations
            // deletes the seeded solution and the record rather than importing.
            Settings("lead", true, false, false);
            server.Add("solution", ("uniquename", Solution));
            Open();
            Select("lead");
            Locations(false, false, false);

            Run(() => page.UpdateCommand.Execute(null));

            Assert.Empty(server.Records("solution"));
            Assert.Empty(server.Records("mtcac_activitycalendarsettings"));

            Settings("contact", true, false, false);
            Settings("lead", true, false, false);
            // The same page reloads its lists so that the two new records are listed before lead
            // is selected again.
            Run(() => page.RetrieveEntites());
            Select("lead");
            Locations(false, false, false);
            page.SolutionDownloadCheckBox = true;

            Run(() => page.UpdateCommand.Execute(null));

            // Second case: with contact still configured, the package keeps only contact's button,
            // and only lead's record is deleted.
            Assert.Equal(new[] { "Contact" }, Buttons().Select(g => g.Key));
            Assert.Null(SettingsOf("lead"));
            Assert.NotNull(SettingsOf("contact"));
        }

        [Fact]
        public void Remove_TakesTheSelectedButtonOutAndDeletesItsRecord()
        {
            Settings("contact", false, true, false);
            Settings("lead", true, false, false);
            Settings("pricelevel", true, false, false);
            Open();
            Select("lead");
            page.SolutionDownloadCheckBox = true;

            // Remove ignores nothing shown here about its argument; null is passed as a click
            // handler would pass no sender.
            Run(() => page.Remove(null));

            Assert.Equal(new[] { "Contact" }, Buttons().Select(g => g.Key));
            Assert.Null(SettingsOf("lead"));
        }

        [Fact]
        public void Remove_OfTheLastEntity_ImportsARibbonWithNoButtonAndDeletesItsRecord()
        {
            Settings("lead", true, false, false);
            // Add returns the new record's id, so a different id afterwards shows the solution was
            // replaced, not kept.
            Guid previous = server.Add("solution", ("uniquename", Solution));
            Open();
            Select("lead");

            Run(() => page.Remove(null));

            Assert.NotEqual(previous, server.Records("solution").Single().Id);
            Assert.Empty(server.Records("mtcac_activitycalendarsettings"));
        }

        private void OpenRelationsOfAccount()
        {
            // Stores lead:parentaccountid as ticked one-to-many and contact:primarycontactid as
            // ticked many-to-one, then loads the relations of account.
            Settings("account", true, false, false, "lead:parentaccountid;", "contact:primarycontactid;");
            Open();
            Select("account");
            Run(() => page.GetRelationsCommand.Execute(null));
        }

        [Fact]
        public void Relations_GroupLookupsByOfferedEntityWithStoredTicks()
        {
            OpenRelationsOfAccount();

            // Groups come in the order contact, account, lead; a tick appears only where the
            // stored string names that entity, attribute and direction, so parentaccountid of
            // account stays unticked.
            Assert.Equal(new[] { "contact: primarycontactid N:1 ticked, parentcustomerid 1:N", "account: parentaccountid 1:N", "lead: parentaccountid 1:N ticked" },
                page.RelationsColl.Select(r => r.Entityname + ": " + string.Join(", ", r.AttributesColl.Select(a => a.Attribute + (a.IsOnetoMany ? " 1:N" : " N:1") + (a.Ischecked ? " ticked" : "")))));
            Assert.True(page.IsRelationVisiable);
        }

        [Fact]
        public void Relations_WithNoneToOfferedEntities_ClearsTheBusyIndicator()
        {
            // Equipment yields no relation to an offered entity, and the busy indicator must still
            // be cleared.
            Settings("equipment", true, false, false);
            Open();
            Select("equipment");

            Run(() => page.GetRelationsCommand.Execute(null));

            Assert.Empty(page.RelationsColl);
            Assert.False(page.ShowBusyIndicator);
            Assert.True(page.ShowDataSettingCompletedIndicatort);
        }

        [Fact]
        public void SelectRelatedEntity_ShowsItsAttributes()
        {
            OpenRelationsOfAccount();
            page.SelectedRelationEntity = page.RelationsColl.Single(r => r.Entityname == "lead");

            Run(() => page.SelctionOnChangeRelationEntity.Execute(null));

            // Same, not Equal: the page shows the group's own attribute collection, so ticks made
            // there change the group.
            Assert.Same(page.SelectedRelationEntity.AttributesColl, page.SelcetedAtt);
            Assert.True(page.IsRelationAttVisible);
        }

        [Fact]
        public void Save_StoresTickedAttributesInTheSelectedEntitysRecord()
        {
            OpenRelationsOfAccount();
            // Ticks every attribute except both parentaccountid ones, so only the two contact
            // attributes remain to be saved, each in its own direction's field.
            foreach (RelatAttributes attribute in page.RelationsColl.SelectMany(r => r.AttributesColl))
                attribute.Ischecked = attribute.Attribute != "parentaccountid";

            Run(() => page.SaveCommand.Execute(null));

            Entity account = SettingsOf("account");
            Assert.Equal("contact:parentcustomerid;", account["mtcac_onetomanyrelations"]);
            Assert.Equal("contact:primarycontactid;", account["mtcac_manytoonerelations"]);
            Assert.Contains("Record Updated With Relation Data", messages.ToString());
        }

        [Fact]
        public void Save_WithNoRecordForTheEntity_ShowsTheOrganizationsFault()
        {
            OpenRelationsOfAccount();
            // Contact has no settings record. The expected fault text carries Guid.Empty as the
            // id, and the message after "ErrorOccured :" is the organization's own fault string.
            page.ListboxSelected = new ListBoxItemsModel { Key = "contact", Value = "contact" };

            Run(() => page.SaveCommand.Execute(null));

            Assert.Contains("ErrorOccured :mtcac_activitycalendarsettings With Id = " + Guid.Empty + " Does Not Exist", messages.ToString());
            Assert.DoesNotContain("Record Updated", messages.ToString());
        }

        [Fact]
        public void Download_KeepsTheImportedZipUntilCancelled()
        {
            Open();
            page.ComboboxItems[0].IsChecked = true;
            Locations(true, false, false);
            page.SolutionDownloadCheckBox = true;

            Run(() => page.AddCommand.Execute(null));

            Assert.True(page.ShowDownloadIndicatort);
            // With the download box checked, the package is kept and its manifest names the page's
            // solution.
            Assert.Equal("MTCAC_ActivityCalendarSettings", CrmServerHost.Part(page.ByteArray, "solution.xml").Descendants("UniqueName").Single().Value);

            // Cancel clears both the download choice and its indicator.
            Run(() => page.CancelCommand.Execute(null));

            Assert.False(page.SolutionDownloadCheckBox);
            Assert.False(page.ShowDownloadIndicatort);
        }
    }
}
