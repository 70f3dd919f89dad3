/*
 * These tests drive RibbonEditor's import and solution-delete calls against an organization
 * running in-process, each test on its own host. The results come back as the event args handed to
 * the completion callback, so each call runs inside AsyncContext and the test captures those args.
 * The tests then open the SolutionZip bytes from the Execute result and check the manifest and
 * each entity's RibbonDiffXml in customizations.xml. They also check the solution records the
 * organization keeps, which show whether a solution of the same name was replaced. Other tests
 * cover the array overload, which picks elements by fixed Ids, and the paths where a lookup or the
 * organization fails and the error ends up in the callback's args.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using LANTEBEX.RibbonEditor;
using LANTEBEX.RibbonEditor.CRMService;
using Nito.AsyncEx;
using Xunit;

namespace Tests
{
    public class RibbonEditorTests
    {
        private static EntityRibbon Ribbon(string entityName, string logicalName)
        {
            // The "{0}" in the Ids and Location is filled per entity: the first test expects
            // logicalName + ".Calendar.CustomAction" in the package.
            return new EntityRibbon
            {
                EntityName = entityName,
                LogicalName = logicalName,
                Maingrid = true,
                CustomAction = new List<XElement> { XElement.Parse(@"<CustomAction Id=""{0}.Calendar.CustomAction"" Location=""Mscrm.Form.{0}.MainTab""><Button Id=""{0}.Calendar"" Command=""CalendarCommand"" /></CustomAction>") },
                CommandDefinition = new List<XElement> { XElement.Parse(@"<CommandDefinition Id=""CalendarCommand"" />") },
                EnableRule = new List<XElement> { XElement.Parse(@"<EnableRule Id=""CalendarRule"" />") }
            };
        }

        private static ExecuteCompletedEventArgs Import(CrmServerHost server, string solutionName, List<EntityRibbon> ribbons)
        {
            ExecuteCompletedEventArgs result = null;
            // The callback keeps the last args it gets, which stay null if it never runs.
            AsyncContext.Run(() => new RibbonEditor().Import(solutionName, ribbons, (sender, e) => result = e, server.Url));
            return result;
        }

        private static XElement RibbonDiffXml(XDocument customizations, string entityName)
        {
            // Single throws when the entity is missing or appears twice, so every use also checks
            // that each entity has exactly one Entity element.
            return customizations.Descendants("Entity").Single(e => e.Element("Name").Value == entityName).Element("RibbonDiffXml");
        }

        [Fact]
        public void Import_SendsPackageOfRibbonsAndReplacesSolutionOfSameName()
        {
            using var server = new CrmServerHost();

            ExecuteCompletedEventArgs result = Import(server, "CalendarSolution", new List<EntityRibbon> { Ribbon("Account", "account"), Ribbon("Contact", "contact") });

            Assert.Null(result.Error);
            // The first result pair holds the zip bytes under the key "SolutionZip".
            byte[] package = (byte[])result.Result.Results[0].Value;
            Assert.Equal("SolutionZip", result.Result.Results[0].Key);
            XElement manifest = CrmServerHost.Part(package, "solution.xml").Descendants("SolutionManifest").Single();
            Assert.Equal("CalendarSolution", manifest.Element("UniqueName").Value);
            // Sorted because the order of root components is not asserted.
            Assert.Equal(new[] { "account", "contact" }, manifest.Element("RootComponents").Elements().Select(c => c.Attribute("schemaName").Value).OrderBy(n => n));
            XDocument customizations = CrmServerHost.Part(package, "customizations.xml");
            foreach (var (entityName, logicalName) in new[] { ("Account", "account"), ("Contact", "contact") })
            {
                XElement ribbon = RibbonDiffXml(customizations, entityName);
                Assert.Equal(logicalName + ".Calendar.CustomAction", ribbon.Element("CustomActions").Element("CustomAction").Attribute("Id").Value);
                Assert.Equal("CalendarCommand", ribbon.Element("CommandDefinitions").Element("CommandDefinition").Attribute("Id").Value);
                Assert.Equal("CalendarRule", ribbon.Element("RuleDefinitions").Element("EnableRules").Element("EnableRule").Attribute("Id").Value);
            }
            Guid firstId = server.Records("solution").Single().Id;

            // A second import under the same name must leave exactly one solution record with a
            // new id.
            Assert.Null(Import(server, "CalendarSolution", new List<EntityRibbon> { Ribbon("Account", "account") }).Error);

            Entity solution = server.Records("solution").Single();
            Assert.Equal("CalendarSolution", solution["uniquename"]);
            Assert.NotEqual(firstId, solution.Id);
        }

        [Fact]
        public void Import_PutsAFurtherRibbonOfAnEarlierEntityIntoThatEntity()
        {
            using var server = new CrmServerHost();
            // A second ribbon for account with its own rule; the list overload must merge it into
            // account's single Entity element.
            EntityRibbon again = Ribbon("account", "account");
            again.EnableRule = new List<XElement> { XElement.Parse(@"<EnableRule Id=""SecondRule"" />") };
            ExecuteCompletedEventArgs arrays = null;

            ExecuteCompletedEventArgs list = Import(server, "CalendarSolution", new List<EntityRibbon> { Ribbon("account", "account"), Ribbon("contact", "contact"), again });
            // The array overload with account listed twice; only the third entry is true in the
            // first flag array, and the package ends up with one custom action for account and
            // none for contact.
            AsyncContext.Run(() => new RibbonEditor().Import("SGRibbonSolution", new[] { "account", "contact", "account" }, new[] { "account", "contact", "account" },
                new[] { XElement.Parse(@"<CustomAction Id=""ProjectTemplateExport"" Location=""Mscrm.HomepageGrid.{0}"" />") }, new XElement[0], new XElement[0], null,
                new[] { false, false, true }, new[] { false, false, false }, (sender, e) => arrays = e, server.Url));

            XDocument customizations = CrmServerHost.Part((byte[])list.Result["SolutionZip"], "customizations.xml");
            // The later ribbon's rule comes first, ahead of the rule from the earlier ribbon for
            // the same entity.
            Assert.Equal(new[] { "SecondRule", "CalendarRule" }, RibbonDiffXml(customizations, "account").Descendants("EnableRule").Select(e => e.Attribute("Id").Value));
            Assert.Equal(new[] { "CalendarRule" }, RibbonDiffXml(customizations, "contact").Descendants("EnableRule").Select(e => e.Attribute("Id").Value));
            customizations = CrmServerHost.Part((byte[])arrays.Result["SolutionZip"], "customizations.xml");
            Assert.Single(RibbonDiffXml(customizations, "account").Element("CustomActions").Elements());
            Assert.Empty(RibbonDiffXml(customizations, "contact").Element("CustomActions").Elements());
        }

        [Fact]
        public void ImportArrays_TakesElementsByFixedIdsAndReplacesSGRibbonSolutionWhenAnEntityHasNoGrid()
        {
            using var server = new CrmServerHost();
            Guid existing = server.Add("solution", ("uniquename", "SGRibbonSolution"));
            // Each list also holds an element whose Id none of the asserts names; the asserts
            // below show that only the fixed Ids reach account's ribbon.
            XElement[] customActions = { XElement.Parse(@"<CustomAction Id=""ProjectTemplateExport"" Location=""Mscrm.HomepageGrid.{0}"" />"), XElement.Parse(@"<CustomAction Id=""sgProjectTemplateExport"" Location=""Mscrm.SubGrid.{0}"" />"), XElement.Parse(@"<CustomAction Id=""OtherAction"" />") };
            XElement[] commands = { XElement.Parse(@"<CommandDefinition Id=""btnExport.Grid.Command"" />"), XElement.Parse(@"<CommandDefinition Id=""sgbtnExport.Grid.Command"" />"), XElement.Parse(@"<CommandDefinition Id=""OtherCommand"" />") };
            XElement[] enableRules = { XElement.Parse(@"<EnableRule Id=""sgenablebtngrid"" />"), XElement.Parse(@"<EnableRule Id=""OtherRule"" />") };
            ExecuteCompletedEventArgs result = null;

            AsyncContext.Run(() => new RibbonEditor().Import("SGRibbonSolution", new[] { "account", "contact" }, new[] { "account", "contact" },
                customActions, commands, enableRules, null, new[] { true, false }, new[] { true, false }, (sender, e) => result = e, server.Url));

            Assert.Null(result.Error);
            XDocument customizations = CrmServerHost.Part((byte[])result.Result["SolutionZip"], "customizations.xml");
            XElement account = RibbonDiffXml(customizations, "account");
            // The subgrid action and command come before the home page grid ones, and only
            // sgenablebtngrid is kept as an enable rule.
            Assert.Equal(new[] { "Mscrm.SubGrid.account", "Mscrm.HomepageGrid.account" }, account.Element("CustomActions").Elements().Select(e => e.Attribute("Location").Value));
            Assert.Equal(new[] { "sgbtnExport.Grid.Command", "btnExport.Grid.Command" }, account.Element("CommandDefinitions").Elements().Select(e => e.Attribute("Id").Value));
            Assert.Equal(new[] { "sgenablebtngrid" }, account.Descendants("EnableRule").Select(e => e.Attribute("Id").Value));
            Assert.Empty(RibbonDiffXml(customizations, "contact").Element("CustomActions").Elements());
            // The seeded SGRibbonSolution record is replaced by a new one.
            Assert.NotEqual(existing, server.Records("solution").Single().Id);
        }

        [Fact]
        public void GetExistingSolutionToDelete_DeletesTheSolutionOrHandsOnTheEmptyLookup()
        {
            using var server = new CrmServerHost();
            server.Add("solution", ("uniquename", "CalendarSolution"));
            AsyncCompletedEventArgs deleted = null, notFound = null;

            // The first call finds the seeded solution and deletes it. The second finds nothing
            // and hands the lookup's own RetrieveMultiple args to the callback, with an empty
            // entity list.
            AsyncContext.Run(() => new RibbonEditor().getExistingSolutionToDelete("CalendarSolution", new List<EntityRibbon>(), (sender, e) => deleted = e, server.Url));
            AsyncContext.Run(() => new RibbonEditor().getExistingSolutionToDelete("CalendarSolution", new List<EntityRibbon>(), (sender, e) => notFound = e, server.Url));

            Assert.Null(deleted.Error);
            Assert.IsNotType<RetrieveMultipleCompletedEventArgs>(deleted);
            Assert.Empty(server.Records("solution"));
            Assert.Empty(Assert.IsType<RetrieveMultipleCompletedEventArgs>(notFound).Result.Entities);
        }

        [Fact]
        public void Import_AndDeleteLookup_HandAFailedLookupToTheCallback()
        {
            Uri stopped;
            // The host is stopped before use, so both calls below fail to connect, and the failure
            // must arrive as Error in the callback's args instead of being thrown.
            using (var server = new CrmServerHost())
                stopped = server.Url;
            ExecuteCompletedEventArgs imported = null;
            AsyncCompletedEventArgs deleted = null;

            AsyncContext.Run(() => new RibbonEditor().Import("CalendarSolution", new List<EntityRibbon> { Ribbon("account", "account") }, (sender, e) => imported = e, stopped));
            AsyncContext.Run(() => new RibbonEditor().getExistingSolutionToDelete("CalendarSolution", new List<EntityRibbon>(), (sender, e) => deleted = e, stopped));

            Assert.NotNull(imported.Error);
            Assert.NotNull(deleted.Error);
        }

        [Fact]
        public void ImportSol_SkipsRibbonsWithoutLogicalNameAndAddsRulesOnlyFromNonEmptyLists()
        {
            using var server = new CrmServerHost();
            EntityRibbon noRules = Ribbon("Contact", "contact");
            noRules.EnableRule = new List<XElement>();
            EntityRibbon displayOnly = Ribbon("Lead", "lead");
            displayOnly.EnableRule = null;
            displayOnly.DisplayRule = new List<XElement> { XElement.Parse(@"<DisplayRule Id=""LeadDisplay"" />") };

            // Account's empty LogicalName and Queue's null one must leave those ribbons out. Only
            // Lead and Contact remain, in reverse of their input order.
            ExecuteCompletedEventArgs result = Import(server, "CalendarSolution", new List<EntityRibbon>
            {
                new EntityRibbon { EntityName = "Account", LogicalName = "", Maingrid = true },
                new EntityRibbon { EntityName = "Queue", LogicalName = null, Maingrid = true },
                noRules,
                displayOnly
            });

            XDocument customizations = CrmServerHost.Part((byte[])result.Result["SolutionZip"], "customizations.xml");
            Assert.Equal(new[] { "Lead", "Contact" }, customizations.Descendants("Entity").Select(e => e.Element("Name").Value));
            // An empty EnableRule list and no DisplayRule give no RuleDefinitions element at all.
            Assert.Null(RibbonDiffXml(customizations, "Contact").Element("RuleDefinitions"));
            XElement rules = RibbonDiffXml(customizations, "Lead").Element("RuleDefinitions");
            Assert.Equal("LeadDisplay", rules.Element("DisplayRules").Element("DisplayRule").Attribute("Id").Value);
            // Lead's null EnableRule still yields an empty EnableRules element beside its display
            // rule.
            Assert.Empty(rules.Element("EnableRules").Elements());
        }

        [Fact]
        public void Import_HandsAFaultOfTheOrganizationToTheCallback()
        {
            using var server = new CrmServerHost();

            // An empty solution name makes the organization return a fault, and its message must
            // reach the callback.
            ExecuteCompletedEventArgs result = Import(server, "", new List<EntityRibbon> { Ribbon("Account", "account") });

            Assert.Contains("unique name", result.Error.Message);
            // Reading Result of completed event args that hold an Error throws
            // TargetInvocationException, as AsyncCompletedEventArgs does.
            Assert.Throws<System.Reflection.TargetInvocationException>(() => result.Result);
            // The failed import leaves no solution record behind.
            Assert.Empty(server.Records("solution"));
        }
    }
}
