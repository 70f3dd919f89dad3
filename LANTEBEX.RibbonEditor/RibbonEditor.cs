/*
 * Builds a zipped solution package from three XML templates, merges ribbon customizations for one
 * or more entities into it, and sends it with the CRM organization service's ImportSolution
 * request. Each call creates a SOAP client from the server URL. Import either calls ImportSol
 * directly or first looks up a solution by unique name and deletes it; the completion handlers
 * chain the lookup, the delete and ImportSol in that order. The array overloads carry their inputs
 * through stored fields, while the list overloads pass the EntityRibbon list as async user state,
 * and the handlers choose the ImportSol overload by that state's type. Results reach callers only
 * through delegates: responseToReturn for a failed lookup, Response for the import result, and
 * ResponseDelete for the separate lookup-and-delete flow. All flows share the service field and
 * the stored inputs, so a new call made before a chain finishes replaces the client and the values
 * its handlers read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.ServiceModel;
using ICSharpCode.SharpZipLib.Zip;
using LANTEBEX.RibbonEditor.CRMService;


namespace LANTEBEX.RibbonEditor
{
    /// <summary>
    /// Each public entry point builds its own OrganizationServiceClient and stores it in service,
    /// and the async handlers read that field later, so handlers always work with the client from
    /// the most recent entry call.
    /// </summary>
    public class RibbonEditor : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned by every entry point through the Service property. Handlers subscribe and
        /// unsubscribe on whatever instance this field holds when they run, so an unsubscribe only
        /// detaches a handler if the field still holds the client it was attached to.
        /// </summary>
        private OrganizationServiceClient service;
        /// <summary>
        /// Callback for the ImportSolution result. ImportSol overwrites it with its res argument
        /// before sending, and service_ExecuteCompleted invokes it without a null check.
        /// </summary>
        private RequestCompletedDel response;
        /// <summary>
        /// Callback for getExistingSolutionToDelete. It receives either the lookup's arguments or
        /// the delete's arguments, depending on how far that flow got.
        /// </summary>
        private RequestCompletedDelete responseDelete;
        /// <summary>
        /// Unique name used by the list lookup, by getExistingSolutionToDelete and by the handlers
        /// when they call ImportSol. Each Import call overwrites it.
        /// </summary>
        private string solutionName = "";
        /// <summary>
        /// Parallel per-entity arrays stored by the array Import, so that
        /// service_RetrieveMultipleCompleted and service_DeleteCompleted can call the array
        /// ImportSol after the async steps. Index i of each array refers to the same entity.
        /// </summary>
        private string[] entityNames, logicalNames;
        /// <summary>
        /// Ribbon fragments shared by every entity in the array path. ImportSol picks from them by
        /// each element's Id attribute and the entity's grid flags.
        /// </summary>
        private XElement[] customActionElements, commandDefinitionElements, enableRuleElements, displayRuleElements;
        /// <summary>
        /// using if mixed enability and display rules defined for main page/grid and sub grid/page, mutiple entiity using at a time.
        /// </summary>
        private bool[] mainGrids, subGrids;
        /// <summary>
        /// Caller's callback kept across the lookup and delete steps. It receives a lookup error
        /// directly, and it is handed to ImportSol, which copies it into response.
        /// </summary>
        private RequestCompletedDel responseToReturn;
        /// <summary>
        /// Base server URL kept so the handlers can pass it on to the deferred ImportSol call.
        /// </summary>
        private Uri serverUrl;

        /// <summary>
        /// Property for returning response to main pages for multiple entity. using import function.
        /// </summary>
        public RequestCompletedDel Response
        {
            get
            {
                return this.response;
            }

            set
            {
                this.response = value;
            }
        }

        /// <summary>
        /// Set by getExistingSolutionToDelete and invoked by its two completion handlers.
        /// </summary>
        public RequestCompletedDelete ResponseDelete
        {
            get
            {
                return responseDelete;
            }
            set
            {
                responseDelete = value;
            }
        }
        /// <summary>
        /// Getter and setter share the service field, so assigning here replaces the client that
        /// every handler uses.
        /// </summary>
        public OrganizationServiceClient Service
        {
            get
            {
                return this.service;
            }

            set
            {
                this.service = value;
            }
        }

        /// <summary>
        /// Array form. Entries with the same index in Entityname, LogicalName, Maingrid and Subgrid
        /// describe one entity, and all of them share the element arrays. Subgrid must be at least
        /// as long as Maingrid, because the loop below indexes both with the same i.
        /// </summary>
        public void Import(string SolutionName,
            string[] Entityname,
            string[] LogicalName,
            XElement[] CustomAction,
            XElement[] CommandDefinition,
            XElement[] EnableRule,
            XElement[] DisplayRule,
            bool[] Maingrid,
            bool[] Subgrid,
            RequestCompletedDel res,
            Uri serverurl)
        {
            // Stored before any service call so that the handlers can rebuild the ImportSol call
            // once the lookup and delete have completed.
            solutionName = SolutionName;
            this.entityNames = Entityname;
            this.logicalNames = LogicalName;
            this.customActionElements = CustomAction;
            this.commandDefinitionElements = CommandDefinition;
            this.enableRuleElements = EnableRule;
            this.displayRuleElements = DisplayRule;
            this.mainGrids = Maingrid;
            this.subGrids = Subgrid;
            responseToReturn = res;
            this.serverUrl = serverurl;

            // The service path is appended to the string form of serverurl, so serverurl is the
            // organization's base address.
            Uri theuri = new Uri(serverurl + @"/XRMServices/2011/Organization.svc/web");
            // Uses transport security for https. Any other scheme gets TransportCredentialOnly,
            // which authenticates at the transport level without message protection.
            BasicHttpBinding binding = new BasicHttpBinding(theuri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
            // Both size limits are raised together because a buffered BasicHttpBinding needs
            // MaxBufferSize equal to MaxReceivedMessageSize. The timeouts below let a single call
            // run for up to ten minutes.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.SendTimeout = TimeSpan.FromMinutes(10);
            binding.CloseTimeout = TimeSpan.FromMinutes(10);
            binding.OpenTimeout = TimeSpan.FromMinutes(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
            // Replaces any earlier client. The lookup, the delete and the import that follow all
            // go through this instance.
            Service = new OrganizationServiceClient(binding, new EndpointAddress(theuri));
            // The lookup and delete run when at least one index has both flags false. Example:
            // Maingrid {true, false} and Subgrid {false, false} leave index 1 with both false, so
            // getexistingsolution runs. Maingrid {true} with Subgrid {false} calls ImportSol at
            // once. Empty arrays leave the flag false.
            var lookupExisting = false;
            for (int i = 0; i < Maingrid.Length; i++)
            {
                // One index with both flags false is enough, and later indexes never reset the
                // flag.
                if (Maingrid[i] == false && Subgrid[i] == false)
                {
                    lookupExisting = true;
                }
            }
            if (lookupExisting)
            {
                // Returns as soon as the query has started. ImportSol then runs from a completion
                // handler, not from here.
                getexistingsolution();
            }
            else
            {
                // Direct import: no existing solution is looked up or deleted first.
                ImportSol(SolutionName, Entityname, LogicalName, CustomAction, CommandDefinition, EnableRule, DisplayRule,
                    Maingrid, Subgrid, res, serverurl);
            }
        }

        /// <summary>
        ///  Method call web service and import new solutions for multiple entity
        /// </summary>
        /// <param name="SolutionName"></param>
        /// <param name="EntityRibbons"></param>
        public void Import(string SolutionName, List<EntityRibbon> EntityRibbons, RequestCompletedDel res, Uri serverurl)
        {
            // List form. Each EntityRibbon carries its own names, flags and fragments, so only the
            // name, callback and URL go into fields. The list itself travels as async user state.
            solutionName = SolutionName;

            responseToReturn = res;
            this.serverUrl = serverurl;

            Uri theuri = new Uri(serverurl + @"/XRMServices/2011/Organization.svc/web");
            BasicHttpBinding binding = new BasicHttpBinding(theuri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.SendTimeout = TimeSpan.FromMinutes(10);
            binding.CloseTimeout = TimeSpan.FromMinutes(10);
            binding.OpenTimeout = TimeSpan.FromMinutes(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
            Service = new OrganizationServiceClient(binding, new EndpointAddress(theuri));
            // This test is the reverse of the array overload's: the existing solution is looked up
            // and deleted when any ribbon has Maingrid or Subgrid true. An empty list, or one
            // where every ribbon has both flags false, goes straight to ImportSol.
            if (EntityRibbons.Where<EntityRibbon>(er => er.Maingrid == true || er.Subgrid == true).Count() > 0)
            {
                // Passes the list on so that it comes back in the handler's user state.
                getexistingsolution(EntityRibbons);
            }
            else
            {
                ImportSol(SolutionName, EntityRibbons, res, serverurl);
            }
        }

        #region Get Existing solution to delete

        /// <summary>
        /// This matches the fixed unique name below, not solutionName. No user state is passed, so
        /// the completion handlers continue with the array overload and the fields stored by
        /// Import.
        /// </summary>
        public void getexistingsolution()
        {

            // Queries solution records whose uniquename equals the constant below and returns all
            // columns. The handler only uses the first match.
            QueryExpression query = new QueryExpression
            {
                EntityName = "solution",
                ColumnSet = new ColumnSet() { AllColumns = true },
                Criteria = new FilterExpression
                {
                    Conditions = new ObservableCollection<ConditionExpression>
                        {
                            new ConditionExpression
                            {
                                AttributeName = "uniquename",
                                Operator = ConditionOperator.Equal,
                                Values = new ObservableCollection<object>
                                    {
                                        "SGRibbonSolution"
                                    }
                            }
                        }
                }
            };
            service.RetrieveMultipleAsync(query);
            // service_RetrieveMultipleCompleted removes this subscription when it runs, so each
            // lookup is handled once.
            service.RetrieveMultipleCompleted += new EventHandler<RetrieveMultipleCompletedEventArgs>(service_RetrieveMultipleCompleted);
        }

        /// <summary>
        /// Same lookup as getexistingsolution(), but keyed on solutionName, the name the list
        /// Import was given.
        /// </summary>
        public void getexistingsolution(List<EntityRibbon> EntityRibbons)
        {

            QueryExpression query = new QueryExpression
            {
                EntityName = "solution",
                ColumnSet = new ColumnSet() { AllColumns = true },
                Criteria = new FilterExpression
                {
                    Conditions = new ObservableCollection<ConditionExpression>
                        {
                            new ConditionExpression
                            {
                                AttributeName = "uniquename",
                                Operator = ConditionOperator.Equal,
                                Values = new ObservableCollection<object>
                                    {
                                        solutionName
                                    }
                            }
                        }
                }
            };
            // The list is the user state. service_RetrieveMultipleCompleted and
            // service_DeleteCompleted cast it back to choose the list ImportSol.
            service.RetrieveMultipleAsync(query, EntityRibbons);
            service.RetrieveMultipleCompleted += new EventHandler<RetrieveMultipleCompletedEventArgs>(service_RetrieveMultipleCompleted);
        }

        /// <summary>
        /// First step after a lookup. On error it ends the chain. With a match it deletes the first
        /// matching solution and leaves the import to service_DeleteCompleted. With no match it
        /// imports at once.
        /// </summary>
        void service_RetrieveMultipleCompleted(object sender, RetrieveMultipleCompletedEventArgs e)
        {
            // Removing a new delegate for the same method and instance detaches the one added
            // before the query, so a later lookup on this client does not run this handler again.
            service.RetrieveMultipleCompleted -= new EventHandler<RetrieveMultipleCompletedEventArgs>(service_RetrieveMultipleCompleted);
            if (e.Error != null)
            {
                // A failed lookup ends the chain here and reaches the caller as a failed import.
                responseToReturn(sender, new ExecuteCompletedEventArgs(null, e.Error, e.UserState));
                return;
            }
            // Only Entities[0] is deleted, even when several records match.
            if (e.Result.Entities.Count != 0)
            {
                // The user state is forwarded so that service_DeleteCompleted picks the same
                // ImportSol overload.
                service.DeleteAsync("solution", e.Result.Entities[0].Id, e.UserState);
                service.DeleteCompleted += new EventHandler<System.ComponentModel.AsyncCompletedEventArgs>(service_DeleteCompleted);
            }
            else
            {
                // A null state means the array Import started the chain, so the arrays stored in
                // fields are reused.
                if (e.UserState == null)
                {
                    ImportSol(solutionName, entityNames, logicalNames, customActionElements, commandDefinitionElements, enableRuleElements, displayRuleElements, mainGrids, subGrids, responseToReturn, serverUrl);
                }
                else if (e.UserState != null && e.UserState.GetType() == typeof(List<EntityRibbon>))
                {
                    // The state's type must be exactly List<EntityRibbon>. Any other non-null
                    // state matches neither branch, so no import runs and no callback is made.
                    ImportSol(solutionName, (List<EntityRibbon>)e.UserState, responseToReturn, serverUrl);
                }
            }
        }

        /// <summary>
        /// Runs after the delete and always continues with the ImportSol chosen by user state.
        /// e.Error is not inspected, so the import proceeds whatever the delete's outcome.
        /// </summary>
        private void service_DeleteCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Detaches itself so that a later delete on this client does not start another import.
            service.DeleteCompleted -= new EventHandler<System.ComponentModel.AsyncCompletedEventArgs>(service_DeleteCompleted);
            if (e.UserState == null)
            {
                ImportSol(solutionName, entityNames, logicalNames, customActionElements, commandDefinitionElements, enableRuleElements, displayRuleElements, mainGrids, subGrids, responseToReturn, serverUrl);
            }
            else if (e.UserState != null && e.UserState.GetType() == typeof(List<EntityRibbon>))
            {
                ImportSol(solutionName, (List<EntityRibbon>)e.UserState, responseToReturn, serverUrl);
            }
        }
        #endregion
        /// <summary>
        ///  Call CRM web service and import Solution for multiple entity
        /// </summary>
        public void ImportSol(string SolutionName,
            List<EntityRibbon> EntityRibbons,
            RequestCompletedDel res,
            Uri serverurl)
        {
            // service_ExecuteCompleted calls Response, so Response must be set before the request
            // is sent.
            Response = res;
            // Holds the zip archive. MemoryStream.ToArray returns the contents even after the
            // stream is closed, so reading it after the using block has disposed the zip stream
            // still yields the archive.
            MemoryStream solutionPackageStream = new MemoryStream();

            using (ZipOutputStream zipStream = new ZipOutputStream(solutionPackageStream))
            {
                // The three templates are loaded fresh on every call, so the edits below never
                // carry over from one import to the next.
                XDocument solution = XDocument.Load("LANTEBEX.RibbonEditor;component/Resources/solution.xml");
                XDocument contentType = XDocument.Load("LANTEBEX.RibbonEditor;component/Resources/[Content_Types].xml");
                XDocument customizations = XDocument.Load("LANTEBEX.RibbonEditor;component/Resources/customizations.xml");
                // The template must contain a SolutionManifest element, because every step below
                // dereferences it.
                XElement solutionManifest = solution.Descendants("SolutionManifest").FirstOrDefault();
                var localizedName = solutionManifest.Element("LocalizedName");
                // When the manifest has no direct LocalizedName child, adds a LocalizedNames
                // wrapper holding one LocalizedName with SolutionName as its description.
                // SolutionName goes into the markup unescaped, so a name containing a double
                // quote, < or & makes XElement.Parse throw.
                if (localizedName == null)
                {
                    solutionManifest.AddFirst(XElement.Parse(string.Format(@"<LocalizedNames><LocalizedName description=""{0}"" languagecode=""1033"" /></LocalizedNames>", SolutionName)));
                }
                var uniqueName = solutionManifest.Element("UniqueName");
                // UniqueName is added with AddFirst after the LocalizedNames step. When both are
                // added, the manifest therefore starts with UniqueName followed by LocalizedNames.
                if (uniqueName == null)
                {
                    solutionManifest.AddFirst(XElement.Parse(string.Format(@" <UniqueName>{0}</UniqueName>", SolutionName)));
                }
                foreach (EntityRibbon entityRibbon in EntityRibbons)
                {
                    // Ribbons that are null, or whose LogicalName is null or empty, are skipped
                    // without error.
                    if (entityRibbon != null && entityRibbon.LogicalName != "" && entityRibbon.LogicalName != null)
                    {
                        // RootComponents must already exist under the manifest. Each ribbon puts
                        // one RootComponent with type 1 and its logical name as schemaName at the
                        // front, so the last ribbon's entry comes first.
                        var rootComponents = solutionManifest.Element("RootComponents");
                        rootComponents.AddFirst(XElement.Parse(string.Format(@"<RootComponent schemaName=""{0}"" type=""1"" />", entityRibbon.LogicalName)));
                        var entities = customizations.Descendants("Entities").FirstOrDefault();
                        if (entities == null)
                        {
                            customizations.AddFirst(new XElement("Entities"));
                            entities = customizations.Element("Entities");
                        }
                        // Matching lowercases only the template side: the Name text is lowercased
                        // but EntityName is not. EntityName must be lowercase to find an existing
                        // entry; a template Name of Account matches account but never Account.
                        // Every Entity in the template needs a Name child.
                        var entity = entities.Descendants("Entity").FirstOrDefault(obj => obj.Element("Name").Value.ToLower() == entityRibbon.EntityName);
                        if (entity == null)
                        {
                            // With no match, a minimal Entity with an empty RibbonDiffXml is added
                            // at the front. entity is assigned inside the call so the code below
                            // works on the new element.
                            entities.AddFirst(entity = XElement.Parse(string.Format(@"<Entity><Name LocalizedName=""{0}"" OriginalName=""{0}"">{0}</Name><ObjectTypeCode>1</ObjectTypeCode><RibbonDiffXml></RibbonDiffXml></Entity>", entityRibbon.EntityName)));
                        }
                        // The matched or newly added Entity receives the ribbon parts.
                        var ribbonDiffXml = entity.Descendants("RibbonDiffXml").FirstOrDefault();

                        // RuleDefinitions is only touched when this ribbon has at least one enable
                        // or display rule. Otherwise the Entity gets no rule sections.
                        if ((entityRibbon.EnableRule != null && entityRibbon.EnableRule.Count() > 0) || (entityRibbon.DisplayRule != null && entityRibbon.DisplayRule.Count() > 0))
                        {
                            var ruleDefinitions = ribbonDiffXml.Element("RuleDefinitions");
                            if (ruleDefinitions == null)
                            {
                                // TabDisplayRules is created as a first child so that
                                // ruleDefinitions.LastNode is non-null for the AddAfterSelf calls
                                // below. Those calls give the order TabDisplayRules, DisplayRules,
                                // EnableRules. A RuleDefinitions already present in the template
                                // needs at least one child node for the same reason.
                                ribbonDiffXml.AddFirst(new XElement("RuleDefinitions"));
                                ruleDefinitions = ribbonDiffXml.Element("RuleDefinitions");
                                ruleDefinitions.AddFirst(new XElement("TabDisplayRules"));
                            }
                            // DisplayRules is created even when the ribbon has only enable rules,
                            // so both sections exist whenever either kind of rule does.
                            var display = ruleDefinitions.Element("DisplayRules");
                            if (display == null)
                            {
                                ruleDefinitions.LastNode.AddAfterSelf(new XElement("DisplayRules"));
                                display = ruleDefinitions.Element("DisplayRules");
                            }
                            if (entityRibbon.DisplayRule != null && entityRibbon.DisplayRule.Count() > 0)
                            {
                                // Each rule goes to the front, so the output reverses the list
                                // order: rules A, B, C end up as C, B, A. If a rule element
                                // already has a parent, AddFirst inserts a copy instead of moving
                                // it.
                                foreach (XElement displayRule in entityRibbon.DisplayRule)
                                {
                                    display.AddFirst(displayRule);
                                }
                            }

                            var enable = ruleDefinitions.Element("EnableRules");
                            if (enable == null)
                            {
                                ruleDefinitions.LastNode.AddAfterSelf(new XElement("EnableRules"));
                                enable = ruleDefinitions.Element("EnableRules");
                            }
                            if (entityRibbon.EnableRule != null && entityRibbon.EnableRule.Count() > 0)
                            {
                                // Uses the same front insertion as the display rules, so enable
                                // rules also come out in reverse order.
                                foreach (XElement enableRule in entityRibbon.EnableRule)
                                {
                                    enable.AddFirst(enableRule);

                                }
                            }
                        }
                        // Added with AddFirst after RuleDefinitions, so in a fresh RibbonDiffXml
                        // it comes before RuleDefinitions. CustomActions is then added before
                        // both, giving the order CustomActions, CommandDefinitions,
                        // RuleDefinitions.
                        var commandDefinitions = ribbonDiffXml.Element("CommandDefinitions");
                        if (commandDefinitions == null)
                        {
                            ribbonDiffXml.AddFirst(new XElement("CommandDefinitions"));
                            commandDefinitions = ribbonDiffXml.Element("CommandDefinitions");
                        }
                        // Unlike the rule lists, CommandDefinition and CustomAction are used
                        // without a null check, so both must be non-null, though they may be
                        // empty.
                        if (entityRibbon.CommandDefinition.Count() > 0)
                        {
                            foreach (XElement commandDef in entityRibbon.CommandDefinition)
                            {
                                commandDefinitions.AddFirst(commandDef);
                            }
                        }
                        var customActions = ribbonDiffXml.Element("CustomActions");
                        if (customActions == null)
                        {
                            ribbonDiffXml.AddFirst(new XElement("CustomActions"));
                            customActions = ribbonDiffXml.Element("CustomActions");
                        }
                        // Each formatted action is inserted at the front, so custom actions also
                        // come out in reverse input order.
                        if (entityRibbon.CustomAction.Count() > 0)
                        {
                            foreach (XElement customact in entityRibbon.CustomAction)
                            {
                                // Each action's markup is used as a composite format string whose
                                // {0} becomes the logical name; for example, {0}.Grid with
                                // LogicalName account becomes account.Grid. Any literal brace in
                                // the markup must be doubled or String.Format throws
                                // FormatException, and the formatted text must still parse as XML.
                                customActions.AddFirst(XElement.Parse(String.Format(customact.ToString(), entityRibbon.LogicalName)));
                            }
                        }
                    }
                }



                //create xml files and add to solution zip
                zipStream.PutNextEntry(new ZipEntry("solution.xml"));
                // Entries are written in the order solution.xml, [Content_Types].xml,
                // customizations.xml. XDocument.ToString omits the XML declaration and GetBytes
                // adds no byte order mark, so each entry is plain UTF-8 markup.
                zipStream.Write(Encoding.UTF8.GetBytes(solution.ToString()), 0, Encoding.UTF8.GetBytes(solution.ToString()).Length);

                zipStream.PutNextEntry(new ZipEntry("[Content_Types].xml"));
                zipStream.Write(Encoding.UTF8.GetBytes(contentType.ToString()), 0, Encoding.UTF8.GetBytes(contentType.ToString()).Length);

                zipStream.PutNextEntry(new ZipEntry("customizations.xml"));
                zipStream.Write(Encoding.UTF8.GetBytes(customizations.ToString()), 0, Encoding.UTF8.GetBytes(customizations.ToString()).Length);


                //get Send Solution stream to server
                byte[] buffer = new byte[solutionPackageStream.Length];
                // Finish writes the archive's central directory. Until it runs, the bytes in the
                // MemoryStream are not a complete zip file.
                zipStream.Finish();
                solutionPackageStream.Read(buffer, 0, buffer.Length);
                solutionPackageStream.Position = 0;
            }
            // The result arrives only through service_ExecuteCompleted, which hands it to
            // Response. The package bytes go in as CustomizationFile, with workflow publishing and
            // overwriting of unmanaged customizations both turned off.
            OrganizationRequest request = new OrganizationRequest();
            request.RequestName = "ImportSolution";
            request.Parameters = new ParameterCollection();
            request.Parameters.Add(new CRMService.KeyValuePair<string, object>("CustomizationFile", solutionPackageStream.ToArray()));
            request.Parameters.Add(new CRMService.KeyValuePair<string, object>("ImportJobId", Guid.Empty));
            request.Parameters.Add(new CRMService.KeyValuePair<string, object>("PublishWorkflows", false));
            request.Parameters.Add(new CRMService.KeyValuePair<string, object>("OverwriteUnmanagedCustomizations", false));
            Service.ExecuteAsync(request);
            // ExecuteCompleted is the last step of every import chain, and only the two ImportSol
            // overloads subscribe to it.
            Service.ExecuteCompleted += new EventHandler<ExecuteCompletedEventArgs>(service_ExecuteCompleted);
        }

        public void ImportSol(string SolutionName,
            string[] Entityname,
            string[] LogicalName,
            XElement[] CustomAction,
            XElement[] CommandDefinition,
            XElement[] EnableRule,
            XElement[] DisplayRule,
            bool[] Maingrid,
            bool[] Subgrid,
            RequestCompletedDel res,
            Uri serverurl)
        {
            // Builds the same package as the list overload, except that the shared fragment arrays
            // are filtered per entity: Maingrid[i] and Subgrid[i] decide which Ids are taken.
            Response = res;
            MemoryStream solutionPackageStream = new MemoryStream();

            using (ZipOutputStream zipStream = new ZipOutputStream(solutionPackageStream))
            {
                XDocument solution = XDocument.Load("LANTEBEX.RibbonEditor;component/Resources/solution.xml");
                XDocument contentType = XDocument.Load("LANTEBEX.RibbonEditor;component/Resources/[Content_Types].xml");
                XDocument customizations = XDocument.Load("LANTEBEX.RibbonEditor;component/Resources/customizations.xml");
                XElement solutionManifest = solution.Descendants("SolutionManifest").FirstOrDefault();
                // Manifest naming follows the list overload: LocalizedNames and UniqueName are
                // added only when absent, and SolutionName goes into the markup unescaped.
                var localizedName = solutionManifest.Element("LocalizedName");
                if (localizedName == null)
                {
                    solutionManifest.AddFirst(XElement.Parse(string.Format(@"<LocalizedNames><LocalizedName description=""{0}"" languagecode=""1033"" /></LocalizedNames>", SolutionName)));
                }
                var uniqueName = solutionManifest.Element("UniqueName");
                if (uniqueName == null)
                {
                    solutionManifest.AddFirst(XElement.Parse(string.Format(@" <UniqueName>{0}</UniqueName>", SolutionName)));
                }
                // i is the position in Entityname, used to read LogicalName, Maingrid and Subgrid
                // for the same entity.
                int i = 0;
                foreach (string entityname in Entityname)
                {
                    // Only null names are skipped. An empty name, or an empty LogicalName, still
                    // produces an entry.
                    if (entityname != null)
                    {
                        var rootComponents = solutionManifest.Element("RootComponents");
                        // LogicalName, Maingrid and Subgrid must each be at least as long as
                        // Entityname, since all are read with i.
                        rootComponents.AddFirst(XElement.Parse(string.Format(@"<RootComponent schemaName=""{0}"" type=""1"" />", LogicalName[i])));
                        var entities = customizations.Descendants("Entities").FirstOrDefault();
                        if (entities == null)
                        {
                            customizations.AddFirst(new XElement("Entities"));
                            entities = customizations.Element("Entities");
                        }
                        // As in the list overload, entityname must be lowercase to match an Entity
                        // already in the template.
                        var entity = entities.Descendants("Entity").FirstOrDefault(obj => obj.Element("Name").Value.ToLower() == entityname);
                        if (entity == null)
                        {
                            entities.AddFirst(entity = XElement.Parse(string.Format(@"<Entity><Name LocalizedName=""{0}"" OriginalName=""{0}"">{0}</Name><ObjectTypeCode>1</ObjectTypeCode><RibbonDiffXml></RibbonDiffXml></Entity>", entityname)));
                        }
                        var ribbonDiffXml = entity.Descendants("RibbonDiffXml").FirstOrDefault();
                        // The shared arrays, not the flags, decide whether rule sections are
                        // built. Every non-null entity therefore gets DisplayRules and EnableRules
                        // whenever either array is non-empty, even if no rule passes its Id check.
                        if ((EnableRule != null && EnableRule.Length > 0) || (DisplayRule != null && DisplayRule.Length > 0))
                        {
                            var ruleDefinitions = ribbonDiffXml.Element("RuleDefinitions");
                            if (ruleDefinitions == null)
                            {
                                ribbonDiffXml.AddFirst(new XElement("RuleDefinitions"));
                                ruleDefinitions = ribbonDiffXml.Element("RuleDefinitions");
                                ruleDefinitions.AddFirst(new XElement("TabDisplayRules"));
                            }
                            var display = ruleDefinitions.Element("DisplayRules");
                            if (display == null)
                            {
                                ruleDefinitions.LastNode.AddAfterSelf(new XElement("DisplayRules"));
                                display = ruleDefinitions.Element("DisplayRules");
                            }
                            if (DisplayRule != null && DisplayRule.Length > 0)
                            {
                                foreach (XElement displayRule in DisplayRule)
                                {
                                    // Every rule element needs an Id attribute, otherwise reading
                                    // .Value throws NullReferenceException.
                                    var id = displayRule.Attribute("Id").Value;
                                    // A rule is added once under each flag whose Id check it
                                    // passes. With both flags true, an element passing both checks
                                    // is added twice.
                                    if (Maingrid[i])
                                    {
                                        if (id == "'")
                                        {
                                            // The same XElement is reused for every entity. Once
                                            // it has a parent from an earlier entity, AddFirst
                                            // inserts a copy, so each entity gets its own node.
                                            display.AddFirst(displayRule);
                                        }
                                    }
                                    if (Subgrid[i])
                                    {
                                        if (id == "'")
                                        {
                                            display.AddFirst(displayRule);
                                        }
                                    }
                                }
                            }

                            var enable = ruleDefinitions.Element("EnableRules");
                            if (enable == null)
                            {
                                ruleDefinitions.LastNode.AddAfterSelf(new XElement("EnableRules"));
                                enable = ruleDefinitions.Element("EnableRules");
                            }
                            if (EnableRule != null && EnableRule.Length > 0)
                            {
                                foreach (XElement enableRule in EnableRule)
                                {
                                    var id = enableRule.Attribute("Id").Value;
                                    if (Maingrid[i])
                                    {
                                        if (id == "'")
                                        {
                                            enable.AddFirst(enableRule);
                                        }
                                    }
                                    if (Subgrid[i])
                                    {
                                        // Sub-grid entities take the enable rule whose Id is
                                        // sgenablebtngrid.
                                        if (id == "sgenablebtngrid")
                                        {
                                            enable.AddFirst(enableRule);
                                        }
                                    }
                                }
                            }
                        }
                        var commandDefinitions = ribbonDiffXml.Element("CommandDefinitions");
                        if (commandDefinitions == null)
                        {
                            ribbonDiffXml.AddFirst(new XElement("CommandDefinitions"));
                            commandDefinitions = ribbonDiffXml.Element("CommandDefinitions");
                        }
                        // CommandDefinition and CustomAction must be non-null here, since only
                        // their length is checked.
                        if (CommandDefinition.Length > 0)
                        {
                            foreach (XElement commandDef in CommandDefinition)
                            {
                                var id = commandDef.Attribute("Id").Value;
                                if (Maingrid[i])
                                {
                                    // Main grids take the three command Ids without the sg prefix
                                    // and sub grids the three with it, so an entity with both
                                    // flags true can receive all six.
                                    if (id == "btnExport.Grid.Command" || id == "btnExport.Grid.Query" || id == "addnewrowbtn.Grid.Command")
                                    {
                                        commandDefinitions.AddFirst(commandDef);
                                    }
                                }
                                if (Subgrid[i])
                                {
                                    if (id == "sgbtnExport.Grid.Command" || id == "sgbtnExport.Grid.Query" || id == "sgaddnewrowbtn.Grid.Command")
                                    {
                                        commandDefinitions.AddFirst(commandDef);
                                    }
                                }
                            }
                        }
                        var customActions = ribbonDiffXml.Element("CustomActions");
                        if (customActions == null)
                        {
                            ribbonDiffXml.AddFirst(new XElement("CustomActions"));
                            customActions = ribbonDiffXml.Element("CustomActions");
                        }
                        if (CustomAction.Length > 0)
                        {
                            foreach (XElement customact in CustomAction)
                            {
                                var id = customact.Attribute("Id").Value;
                                if (Maingrid[i])
                                {
                                    // Main grids take ProjectTemplateExport and AddnewRowTempalte,
                                    // and sub grids the sg-prefixed pair. The chosen markup is
                                    // formatted with LogicalName[i] as {0}, so any literal brace
                                    // in it must be doubled.
                                    if (id == "ProjectTemplateExport" || id == "AddnewRowTempalte")
                                    {
                                        customActions.AddFirst(XElement.Parse(String.Format(customact.ToString(), LogicalName[i])));
                                    }
                                }
                                if (Subgrid[i])
                                {
                                    if (id == "sgProjectTemplateExport" || id == "sgAddnewRowTempalte")
                                    {
                                        customActions.AddFirst(XElement.Parse(String.Format(customact.ToString(), LogicalName[i])));
                                    }
                                }
                            }
                        }
                    }
                    // Incremented for skipped null names too, which keeps i aligned with the
                    // parallel arrays.
                    i++;
                }
                //create xml files and add to solution zip
                zipStream.PutNextEntry(new ZipEntry("solution.xml"));
                zipStream.Write(Encoding.UTF8.GetBytes(solution.ToString()), 0, Encoding.UTF8.GetBytes(solution.ToString()).Length);

                zipStream.PutNextEntry(new ZipEntry("[Content_Types].xml"));
                zipStream.Write(Encoding.UTF8.GetBytes(contentType.ToString()), 0, Encoding.UTF8.GetBytes(contentType.ToString()).Length);

                zipStream.PutNextEntry(new ZipEntry("customizations.xml"));
                zipStream.Write(Encoding.UTF8.GetBytes(customizations.ToString()), 0, Encoding.UTF8.GetBytes(customizations.ToString()).Length);


                //get Send Solution stream to server
                byte[] buffer = new byte[solutionPackageStream.Length];
                // As in the list overload, Finish completes the archive before the bytes are taken
                // with ToArray after the using block.
                zipStream.Finish();
                solutionPackageStream.Read(buffer, 0, buffer.Length);
                solutionPackageStream.Position = 0;
            }
            OrganizationRequest request = new OrganizationRequest();
            request.RequestName = "ImportSolution";
            request.Parameters = new ParameterCollection();
            request.Parameters.Add(new CRMService.KeyValuePair<string, object>("CustomizationFile", solutionPackageStream.ToArray()));
            request.Parameters.Add(new CRMService.KeyValuePair<string, object>("ImportJobId", Guid.Empty));
            request.Parameters.Add(new CRMService.KeyValuePair<string, object>("PublishWorkflows", false));
            request.Parameters.Add(new CRMService.KeyValuePair<string, object>("OverwriteUnmanagedCustomizations", false));
            Service.ExecuteAsync(request);
            Service.ExecuteCompleted += new EventHandler<ExecuteCompletedEventArgs>(service_ExecuteCompleted);
        }
        /// <summary>
        ///  Event to handel response from service and method bind to main page.
        /// </summary>

        private void service_ExecuteCompleted(object sender, ExecuteCompletedEventArgs e)
        {
            // Hands the import result unchanged to the callback stored by the most recent
            // ImportSol. A failed import reaches the caller as e.Error.
            Response(sender, e);
        }

        #region Get Existing Solution To Delete
        /// <summary>
        /// Get the existing entity rule solution
        /// </summary>

        public void getExistingSolutionToDelete(string Solutionname, List<EntityRibbon> EntityRibbons, RequestCompletedDelete returnResponse,
            Uri serverUrl)
        {
            // Starts a lookup-and-delete that is not followed by an import. It stores its own
            // callback in ResponseDelete and leaves responseToReturn and response unchanged.
            solutionName = Solutionname;
            this.serverUrl = serverUrl;
            ResponseDelete = returnResponse;
            Uri theuri = new Uri(serverUrl + @"/XRMServices/2011/Organization.svc/web");
            BasicHttpBinding binding = new BasicHttpBinding(theuri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.SendTimeout = TimeSpan.FromMinutes(10);
            binding.CloseTimeout = TimeSpan.FromMinutes(10);
            binding.OpenTimeout = TimeSpan.FromMinutes(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
            // Replaces the shared client that all handlers read.
            Service = new OrganizationServiceClient(binding, new EndpointAddress(theuri));
            QueryExpression query = new QueryExpression
            {
                EntityName = "solution",
                ColumnSet = new ColumnSet() { AllColumns = true },
                Criteria = new FilterExpression
                {
                    Conditions = new ObservableCollection<ConditionExpression>
                        {
                            new ConditionExpression
                            {
                                AttributeName = "uniquename",
                                Operator = ConditionOperator.Equal,
                                Values = new ObservableCollection<object>
                                    {
                                        solutionName.ToString()
                                    }
                            }
                        }
                }
            };
            // No user state is passed, because the completion handler only deletes and never
            // chooses an import overload.
            service.RetrieveMultipleAsync(query);
            service.RetrieveMultipleCompleted += new EventHandler<RetrieveMultipleCompletedEventArgs>(service_RetrieveSolutionForDeleteCompleted);
        }
        /// <summary>
        /// Delete the existing Solution
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event argument</param>
        private void service_RetrieveSolutionForDeleteCompleted(object sender, RetrieveMultipleCompletedEventArgs e)
        {
            // Detaches only this handler and leaves any lookup-for-import subscription in place.
            service.RetrieveMultipleCompleted -= new EventHandler<RetrieveMultipleCompletedEventArgs>(service_RetrieveSolutionForDeleteCompleted);
            // The first matching solution is deleted only when the lookup succeeded and found at
            // least one record.
            if (e.Error == null && e.Result.Entities.Count != 0)
            {
                // Called without user state. The outcome goes to
                // service_SolutionDeletingCompleted.
                service.DeleteAsync("solution", e.Result.Entities[0].Id);
                service.DeleteCompleted += new EventHandler<System.ComponentModel.AsyncCompletedEventArgs>(service_SolutionDeletingCompleted);
            }
            else
            {
                // Nothing matched, or the lookup failed (e.Error), so the caller gets the lookup's
                // RetrieveMultipleCompletedEventArgs instead of delete arguments. The type of e
                // tells the two cases apart.
                responseDelete(sender, e);
            }
        }
        /// <summary>
        /// Event handler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">Async event argument</param>
        private void service_SolutionDeletingCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {

            // Passes on the delete's own arguments, so the caller sees a failed delete as a
            // non-null Error and a successful one as a null Error.
            responseDelete(sender, e);

        }
        #endregion

        /// <summary>
        /// Event handler for property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
