using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActivityCalendarRibbonSolutions.Model;
using System.Collections.ObjectModel;
using LANTEBEX.RibbonEditor.CRMService;
using LANTEBEX.CRM;
using System.ServiceModel;
using LANTEBEX.RibbonEditor;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;



namespace ActivityCalendarRibbonSolutions.ViewModel
	{
    /// <summary> 
    /// To Add and Remove acitvity Calendar Button .
    /// Activity Calendar Management..
    /// </summary> 
    public class ActivityCalendarRibbonSolutions : BaseViewModel
    {
        /// <summary>
        /// Intializing of ViewModel...
        /// </summary>
        public ActivityCalendarRibbonSolutions()
        {
            
            // Starting the licence query here runs the whole load chain as soon as the view model
            // is created. Until its callbacks finish, Entities, ListboxCollection, ComboboxItems
            // and the settings collection are still null.
            IntializeCommands();     
        }

        // Entites Collection IN combox control
        private ObservableCollection<ComboBoxItemsModel> _comboboxItems;
        /// <summary>
        /// ComboBox Items collection .This is property for Xaml Binding....
        /// </summary>
        public ObservableCollection<ComboBoxItemsModel> ComboboxItems
        {
            // Filled by settComboboxdata with the entities that have no settings record yet.
            // Add_Button treats every item whose IsChecked is true as a new target, and
            // Chk_CheckedUnchecked ticks or clears them all together.
            get
            { return _comboboxItems; }
            set
            {
                _comboboxItems = value;

                NotifyPropertyChanged("ComboboxItems");
            }
        }

        // Activity Calendar Settings records
        private ObservableCollection<ActivityCalendarSettings> activityCalendarSettingsRecordColl;
        /// <summary>
        /// Holds one entry per mtcac_activitycalendarsettings record and is rebuilt by
        /// RetrExistingRecCompleted. Add_Button, Update, Remove, Save, ReqCompleted and the
        /// list-selection handler look records up here by entity logical name. The setter raises no
        /// change notification.
        /// </summary>
        public ObservableCollection<ActivityCalendarSettings> ActivityCalendarSettingsRecordColl
        {
            get { return activityCalendarSettingsRecordColl; }
            set
            {
                activityCalendarSettingsRecordColl = value;

            }
        }

       

        //Relations Collection For Relations TextBox Box..
        private ObservableCollection<Relationships> relationsColl;
        /// <summary>
        /// Relations Collection...For Combox and
        /// Checked list box Binding...
        /// </summary>
        public ObservableCollection<Relationships> RelationsColl
        {
            // Holds the relationship groups for the entity selected in the existing list, one
            // group per related entity name. Each group holds the lookup attributes that link the
            // two entities. ReqCompleted builds it and Save reads the ticks from it.
            get { return relationsColl; }
            set
            {
                relationsColl = value;
                NotifyPropertyChanged("RelationsColl");
            }
        }
        // Update Existed Entities
        private ObservableCollection<UpdateACSettingRecord> UpdateACSettingsRecordColl = new ObservableCollection<UpdateACSettingRecord>();
        /// <summary>
        /// Temp Variable for Dialog MultiSelction.....
        /// </summary>
        private string _listBoxValue;
        /// <summary>
        /// List Box Values Should be Returned..........
        /// </summary>
        public string ListBoxValue
        {
            get { return _listBoxValue; }
            set
            {
                _listBoxValue = value;

                NotifyPropertyChanged("ListBoxValue");
            }
        }
        /// <summary>
        /// Entites Collection...
        /// </summary>
        private ObservableCollection<EntityMetadata> _entities;
        /// <summary>
        /// Holds entity metadata after the reqcomp filter, sorted by display label. Every lookup by
        /// logical name in this class searches this collection, so a listed or picked entity that
        /// is missing here gets no ribbon entry and no settings record.
        /// </summary>
        public ObservableCollection<EntityMetadata> Entities
        {
            get { return _entities; }
            set
            {
                _entities = value;
                NotifyPropertyChanged("Entities");
            }
        }
        /// <summary>
        /// Temp List Entities. used for Calaculations
        /// </summary>

        private ObservableCollection<ListBoxItemsModel> _listboxCollection;
        /// <summary>
        /// Existed Entities Collection....
        /// </summary>
        public ObservableCollection<ListBoxItemsModel> ListboxCollection
        {
            // Lists the entities that already have a settings record, sorted by Value. Value is
            // the stored mtcac_name and Key is the matching logical name from Entities. Its count
            // selects the single-entity branches of Remove and Update.
            get { return _listboxCollection; }
            set
            {
                _listboxCollection = value;
                NotifyPropertyChanged("ListboxCollection");
            }
        }

        private ListBoxItemsModel _listboxSelected;
        /// <summary>
        /// The existing entity picked in the list. Remove, Update and Relations check it for null
        /// first. Save and the remove callbacks read its Key or Value without a check.
        /// </summary>
        public ListBoxItemsModel ListboxSelected
        {
            get { return _listboxSelected;}
            set
            {
                _listboxSelected = value;
                NotifyPropertyChanged("ListboxSelected");
            }
        }

        //Relation Entity To show..
        private Relationships selectedRelationEntity;
        /// <summary>
        /// The relation group chosen in the relations view. selctionOnChangeRelationEntity copies
        /// its attribute list into SelcetedAtt.
        /// </summary>
        public Relationships SelectedRelationEntity
        {
            get { return selectedRelationEntity; }
            set
            {
                selectedRelationEntity = value;
                NotifyPropertyChanged("SelectedRelationEntity");
            }
        }


        private ObservableCollection<RelatAttributes> selcetedAtt;
        /// <summary>
        /// Refers to the same AttributesColl instance as SelectedRelationEntity. Ticking an
        /// attribute through this collection therefore changes the group that Save later reads.
        /// </summary>
        public ObservableCollection<RelatAttributes> SelcetedAtt
        {
            get { return selcetedAtt; }
            set 
            { 
                selcetedAtt = value;
                NotifyPropertyChanged("SelcetedAtt");
            }
        }

        private bool isRelationVisiable;
        /// <summary>
        /// Shows the relations panel. Relations turns it on, and both the licence callback and a
        /// new selection in the existing list turn it off again.
        /// </summary>
        public bool IsRelationVisiable
        {
            get { return isRelationVisiable; }
            set
            {
                isRelationVisiable = value;
                NotifyPropertyChanged("IsRelationVisiable");
            }
        }


        private bool isRelationAttVisible;

        /// <summary>
        /// Shows the attribute list of the relations view. It is turned on only in
        /// selctionOnChangeRelationEntity, after a relation group is picked.
        /// </summary>
        public bool IsRelationAttVisible
        {
            get { return isRelationAttVisible; }
            set
            {
                isRelationAttVisible = value;
                NotifyPropertyChanged("IsRelationAttVisible");
            }
        }


        public int _selectedindex;
        /// <summary>
        /// Selection index of the entity picker. -1 means no selection, and both settComboboxdata
        /// and selectiononChageOfComboBox set that value.
        /// </summary>
        public int SelectedIndex {get{
            return _selectedindex;
        }set{
            _selectedindex = value;
            NotifyPropertyChanged("SelectedIndex");
            } }


        private bool _showBusyIndicator;
        /// <summary>
        /// The status flags from here on drive the view's progress panels. Each step of a callback
        /// chain turns one flag off and the next one on. For example, a valid licence turns on
        /// ShowBusyIndicator, RetrieveEntites swaps it for ShowRetrievingIndicatort, and
        /// settComboboxdata ends with ShowDataSettingCompletedIndicatort.
        /// </summary>
        public bool ShowBusyIndicator
        {
            get
            {
                return _showBusyIndicator;
            }
            set
            {
                _showBusyIndicator = value;
                NotifyPropertyChanged("ShowBusyIndicator");
            }
        }

        private bool showlicenceIndicator;
        /// <summary>
        /// Set when the licence query returns no record, or the first record's validity flag is
        /// false or absent. The load chain stops at that point.
        /// </summary>
        public bool ShowlicenceIndicator
        {
            get
            {
                return showlicenceIndicator;
            }
            set
            {
                showlicenceIndicator = value;
                NotifyPropertyChanged("ShowlicenceIndicator");
            }
        }

        /// <summary>
        /// Downloading Indicator
        /// </summary>
        private bool _ShowDownloadIndicatort;
        /// <summary>
        /// Shows the download panel after an import returns a SolutionZip result while
        /// SolutionDownloadCheckBox is ticked. isDownloadActive keeps this panel showing through
        /// the reload that follows.
        /// </summary>
        public bool ShowDownloadIndicatort
        {
            get
            {
                return _ShowDownloadIndicatort;
            }
            set
            {
                _ShowDownloadIndicatort = value;
                NotifyPropertyChanged("ShowDownloadIndicatort");
            }
        }

        private bool _showRetrievingIndicatort;
        /// <summary>
        /// On while entity metadata and settings records are loading, from RetrieveEntites until
        /// settComboboxdata finishes.
        /// </summary>
        public bool ShowRetrievingIndicatort
        {
            get
            {
                return _showRetrievingIndicatort;
            }
            set
            {
                _showRetrievingIndicatort = value;
                NotifyPropertyChanged("ShowRetrievingIndicatort");
            }
        }

        private bool _showRemovingIndicatort;

        /// <summary>
        /// Turned on by Remove and Update while their ribbon import and the follow-up change to the
        /// settings record are running.
        /// </summary>
        public bool ShowRemovingIndicatort
        {
            get
            {
                return _showRemovingIndicatort;
            }
            set
            {
                _showRemovingIndicatort = value;
                NotifyPropertyChanged("ShowRemovingIndicatort");
            }
        }


        private bool _showDataSettingCompletedIndicatort;
        /// <summary>
        /// Marks the ready state, in which the lists are loaded. Each command turns it off when it
        /// starts work, and settComboboxdata or an early exit turns it back on.
        /// </summary>
        public bool ShowDataSettingCompletedIndicatort
        {
            get
            {
                return _showDataSettingCompletedIndicatort;
            }
            set
            {
                _showDataSettingCompletedIndicatort = value;
                NotifyPropertyChanged("ShowDataSettingCompletedIndicatort");
            }
        }

        private bool _showImporIndicatort;
        /// <summary>
        /// On while the ribbon import started by Add_Button is running.
        /// </summary>
        public bool ShowImporIndicatort
        {
            get
            {
                return _showImporIndicatort;
            }
            set
            {
                _showImporIndicatort = value;
                NotifyPropertyChanged("ShowImporIndicatort");
            }
        }


        /// <summary>
        /// This property is for Download Check Box Property ....
        /// </summary>
        private bool _solutionDownloadCheckBox;
        /// <summary>
        /// For CheckBox " Do you want to Cancel :) 
        /// </summary>
        public bool SolutionDownloadCheckBox
        {
            // When this is ticked before an Add, Update or multi-entity Remove import completes,
            // the SolutionZip bytes of the result are kept in ByteArray. Cancel_Button and
            // cancelisDownload untick it again.
            get
            {
                return _solutionDownloadCheckBox;
            }
            set
            {
                _solutionDownloadCheckBox = value;
                NotifyPropertyChanged("SolutionDownloadCheckBox");

            }
        }



        private byte[] _byteArray;
        /// <summary>
        /// Holds the bytes of the solution zip taken from the first result of the last import that
        /// ran with SolutionDownloadCheckBox ticked.
        /// </summary>
        public byte[] ByteArray
        {
            get { return _byteArray; }
            set
            {
                _byteArray = value;
                NotifyPropertyChanged("ByteArray");
            }
        }

        public string _selectedEntitiesInComboBox;
        public string SelectedEntitiesInComboBox
        {
            get { return _selectedEntitiesInComboBox; }
            set
            {
                _selectedEntitiesInComboBox = value;
                NotifyPropertyChanged("SelectedEntitiesInComboBox");
            }
        }

        public string _selectedEntitiesForToolTip;
        public string SelectedEntitiesForToolTip
        {
            get { return _selectedEntitiesForToolTip; }
            set
            {
                _selectedEntitiesForToolTip = value;
                NotifyPropertyChanged("SelectedEntitiesForToolTip");
            }
        }


        private bool _buttonCreationForm;

        /// <summary>
        /// These three flags are the location checkboxes: form ribbon, home-page grid and sub-grid.
        /// Add_Button applies them to every new pick and Update applies them to the selected
        /// entity. selctionOnChangeOflistExisted loads the stored values into them.
        /// ReteieveResponceReturn writes them to the settings record, or deletes the record when
        /// all three are false.
        /// </summary>
        public bool ButtonCreationForm
        {
            get { return _buttonCreationForm; }
            set
            {
                _buttonCreationForm = value;
                NotifyPropertyChanged("ButtonCreationForm");
            }
        }

        private bool _buttonCreationHome;

        public bool ButtonCreationHome
        {
            get { return _buttonCreationHome; }
            set
            {
                _buttonCreationHome = value;
                NotifyPropertyChanged("ButtonCreationHome");
            }
        }

        private bool _buttonCreationSubGrid;

        public bool ButtonCreationSubGrid
        {
            get { return _buttonCreationSubGrid; }
            set
            {
                _buttonCreationSubGrid = value;
                NotifyPropertyChanged("ButtonCreationSubGrid");
            }
        }



       
        /// <summary>
        /// context object to retrieve the records
        /// </summary>
        /// 

        public EntityContext Context;
        /// <summary>
        /// Set when a download becomes available and cleared by the cancel handlers. While it is
        /// true, the licence callback leaves ShowDownloadIndicatort alone, so the download panel
        /// survives the reload that follows an import.
        /// </summary>
        private bool isDownloadActive = false;
        /// <summary>
        /// Incremented on each selection in the existing list by selctionOnChangeOflistExisted.
        /// </summary>
        int listboxExistingCount = 0;



        #region Just For ActivityCalendarSetting
        /// <summary>
        /// Working list that RetrExistingRecCompleted fills one record at a time before
        /// ListboxCollection is replaced by a sorted copy.
        /// </summary>
        public ObservableCollection<ListBoxItemsModel> Temp;

        /// <summary>
        /// CB_EntityName and CB_EntityLogicalName hold the schema and logical names of the entities
        /// newly picked in Add_Button, in pick order. resptoreturn creates one settings record per
        /// entry of CB_EntityLogicalName.
        /// </summary>
        string[] CB_EntityName, CB_EntityLogicalName, EntityName, EntityLogicalName, LB_EntityName, LB_EntityLogicalName;

        /// <summary>
        /// Keeps a copy of the name and location flags most recently loaded by
        /// selctionOnChangeOflistExisted.
        /// </summary>
        string prevName = null;
        bool prevIsForm = false;
        bool prevIsHome = false;
        bool prevIsSubgrid = false;

        /// <summary>
        /// Organization service client built by IntializeCommands and rebuilt by resptoreturn.
        /// ReteieveResponceReturn and Save build their own local clients with the same binding
        /// settings.
        /// </summary>
        OrganizationServiceClient service;

        #endregion

        #region Command Properties

        /// <summary>
        /// To Intialize Commands
        /// </summary>
        public  void IntializeCommands()
        {
           // Retrieving crm service
            #region Service

            Uri organizationUri = new Uri(new Uri(ServerUtility.ServiceUrl) + "/XRMServices/2011/Organization.svc/web");
            // HTTPS endpoints get transport security. Plain HTTP uses TransportCredentialOnly,
            // which sends credentials at transport level without encrypting the message, so the
            // same code works with either kind of server URL.
            BasicHttpBinding binding = new BasicHttpBinding(Uri.UriSchemeHttps == organizationUri.Scheme ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
            // Message and buffer limits of Int32.MaxValue let large metadata and solution
            // responses through. Every timeout is set to ten minutes.
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.SendTimeout = TimeSpan.FromMinutes(10);
            binding.CloseTimeout = TimeSpan.FromMinutes(10);
            binding.OpenTimeout = TimeSpan.FromMinutes(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
          // Replacing the field means later uses of service go to this new client. The handler
          // below is attached to it once for each call of IntializeCommands.
          service = new OrganizationServiceClient(binding, new EndpointAddress(organizationUri));

          //**** Check The Lincensing is Valid for Entities in ActivityCalendar....
          #region Validity of Licensing

          QueryExpression query = new QueryExpression();
          // The licence is read from the single lantebex_licensing record named
          // "ActivityCalendar".
          query.EntityName = "lantebex_licensing";
          // All columns are requested, but the callback reads only the validity flag of the first
          // record.
          ColumnSet cset = new ColumnSet();
          cset.AllColumns = true;
          query.ColumnSet = cset;
          FilterExpression filterExp = new FilterExpression();
          ConditionExpression condExpression;
          condExpression = new ConditionExpression();
          condExpression.AttributeName = "lantebex_name";
          condExpression.Operator = ConditionOperator.Equal;
          condExpression.Values = new ObservableCollection<object>()
          { 
              "ActivityCalendar" 
          };
          filterExp.Conditions.Add(condExpression);
          query.Criteria = filterExp;
          // Sends the request asynchronously. The result arrives in
          // service_RetrieveMultipleCompleted, which decides whether the rest of the load chain
          // runs.
          service.RetrieveMultipleAsync(query);
          service.RetrieveMultipleCompleted+=new EventHandler<RetrieveMultipleCompletedEventArgs>(service_RetrieveMultipleCompleted);
          #endregion

        }

        /// <summary>
        /// Licence gate of the load chain, decided by the first returned record. For example, a
        /// record whose validity flag is true resets the status and relation panels and calls
        /// RetrieveEntites. A false flag, a missing flag or an empty result turns on the licence
        /// panel, and nothing further is loaded.
        /// </summary>
        void service_RetrieveMultipleCompleted(object sender, RetrieveMultipleCompletedEventArgs e)
        {
            if (e.Result != null && e.Result.Entities.Count > 0)
            {
                Entity entity = e.Result.Entities[0];
                if (entity != null)
                {
                    // A record without lantebex_isvalid counts as not valid.
                    bool statuscode = entity.Attributes.ContainsKey("lantebex_isvalid") ? entity.GetAttributeValue<bool>("lantebex_isvalid") : false;
                    if (statuscode == true)                       
                    {
                        ShowlicenceIndicator = false;
                        ShowDataSettingCompletedIndicatort = false;
                        ShowRetrievingIndicatort = false;
                        ShowRemovingIndicatort = false;
                        ShowImporIndicatort = false;
                        IsRelationVisiable = false;
                        IsRelationAttVisible = false;
                        // A download that a just-finished import made available stays visible
                        // through the reload.
                        if (isDownloadActive == false)
                            ShowDownloadIndicatort = false;
                        ShowBusyIndicator = true;
                        RetrieveEntites();
                       
                    }
                    else 
                    {
                       
                        ShowlicenceIndicator = true;
                    }
                }
                
            }
            else
            {
               
                ShowlicenceIndicator = true;
            }
        }
        #endregion


        #endregion
        #region  for Retrieving Entities
        /// <summary>
        /// To Retrieve Entites 
        /// 
        /// </summary>
        public void RetrieveEntites()
        {
            // Swaps the busy panel for the retrieving panel and asks for the metadata of all
            // entities (EntityFilters.Entity), with reqcomp as the callback.
            ShowBusyIndicator = false;
            ShowRetrievingIndicatort = true;
            var serverUrl = ServerUtility.ServiceUrl;
            // Context is obtained for the server URL and kept in the field.
            // RetrieveExistingRecords, Relations and the remove callbacks send their queries
            // through it.
            Context = EntityContext.GetEntityContext(new Uri(serverUrl));
            // Retrieve all entities
            Context.RetrieveAllEntityMetadata(reqcomp, EntityFilters.Entity, null);
        }
        
        /// <summary>
        /// Retrieve Entites ServiceResponce..
        /// </summary>
        /// <param name="e"></param>
        /// <param name="ObjectState"></param>
        public void reqcomp(System.ComponentModel.AsyncCompletedEventArgs e, object ObjectState)
        {

            // The response carries the metadata list under its EntityMetadata key.
            Entities = new ObservableCollection<EntityMetadata>((IEnumerable<EntityMetadata>)((ExecuteCompletedEventArgs)e).Result["EntityMetadata"]);
            // Keeps entities that are activity parties, are valid for Advanced Find and have a
            // non-empty user-localized display label, ordered by that label. For example, an
            // entity whose IsActivityParty is false is dropped even if it has a label.
            Entities = new ObservableCollection<EntityMetadata>(Entities.Where(a => a.IsActivityParty.Value == true && a.IsValidForAdvancedFind == true && a.DisplayName.UserLocalizedLabel != null && a.DisplayName.UserLocalizedLabel.Label != System.String.Empty).OrderBy(a => a.DisplayName.UserLocalizedLabel.Label));
            // Settings records are loaded only after Entities is ready, because
            // RetrExistingRecCompleted matches the stored names against it.
            RetrieveExistingRecords();
        }

        /// <summary>
        /// To Retrieve Existed Entites 
        /// 
        /// </summary>
        public void RetrieveExistingRecords()
        {
            // Loads every mtcac_activitycalendarsettings record with all columns and no filter.
            // RetrExistingRecCompleted receives the result.
            var serverUrl = ServerUtility.ServiceUrl;
            Context = EntityContext.GetEntityContext(new Uri(serverUrl));


            // Create the query expression
            var query = new QueryExpression();

            // Set the Query entity
            query.EntityName = "mtcac_activitycalendarsettings";

            // Dislay all columns
            ColumnSet colSet = new ColumnSet();
            colSet.AllColumns = true;
            query.ColumnSet = colSet;

            // Query using the query expression
            Context.RetrieveMultiple(query, null, RetrExistingRecCompleted);
        }

        /// <summary>
        /// Existed Entites Responce return
        /// </summary>
        /// <param name="e"></param>
        /// <param name="ObjectState"></param>
        public void RetrExistingRecCompleted(System.ComponentModel.AsyncCompletedEventArgs e, object ObjectState)
        {
            // Initialization
            ListboxCollection = new ObservableCollection<ListBoxItemsModel>();
            // Both collections are replaced rather than cleared, so a reload after Add, Update or
            // Remove starts from an empty state even when no record comes back.
            ActivityCalendarSettingsRecordColl = new ObservableCollection<ActivityCalendarSettings>();
            Temp = new ObservableCollection<ListBoxItemsModel>();
            // ListboxCollection refers to Temp itself here. It is swapped for a sorted copy only
            // when records exist.
            ListboxCollection = Temp;
            // Take the entity collection of your ExecuteMultipleResponse
            EntityCollection EntityColl = (EntityCollection)(((ExecuteCompletedEventArgs)e).Result.Results[0]).Value;
            if (EntityColl.Entities.Count > 0)
            {
                // Records are converted in the order returned. mtcac_name is read directly, while
                // the other attributes are first checked with ContainsKey: missing relation
                // strings become empty and missing location flags become false.
                for (short i = 0; i < EntityColl.Entities.Count; i++)
                {
                    var entity = EntityColl.Entities[i];
                    if (entity != null)
                    {
                        ActivityCalendarSettings record = new ActivityCalendarSettings();
                        // The record Id is kept so that Save can update this exact record later.
                        record.Id = entity.Id;
                        record.Name = entity["mtcac_name"].ToString();
                        record.OnetoNRelation = entity.Attributes.ContainsKey("mtcac_onetomanyrelations") ? entity.GetAttributeValue<string>("mtcac_onetomanyrelations"): string.Empty;
                        record.NtoOneRelation = entity.Attributes.ContainsKey("mtcac_manytoonerelations") ? entity.GetAttributeValue<string>("mtcac_manytoonerelations") : string.Empty;
                        record.IsForm = entity.Attributes.ContainsKey("mtcac_form") ?entity.GetAttributeValue<bool>("mtcac_form"):false;
                        record.IsHome = entity.Attributes.ContainsKey("mtcac_homepage") ? entity.GetAttributeValue<bool>("mtcac_homepage") : false;
                        record.IsSubGrid = entity.Attributes.ContainsKey("mtcac_subgrid") ? entity.GetAttributeValue<bool>("mtcac_subgrid") : false;
                        ActivityCalendarSettingsRecordColl.Add(record);
                    }
                    // Each record also becomes a list item whose Value is the stored name. Its Key
                    // is filled from the matching metadata entry.
                    ListBoxItemsModel listBoxItem = new ListBoxItemsModel();
                    listBoxItem.Value=entity["mtcac_name"].ToString(); 
                    // A stored name that matches no entry in Entities leaves Key null. Add_Button,
                    // Update and Remove match list items on Key, so such an item takes no part in
                    // the ribbon lists they build.
                    foreach (EntityMetadata eachEntity in Entities)
                    {
                        if (eachEntity.LogicalName.ToString() == entity["mtcac_name"].ToString())
                        {
                            if (eachEntity.LogicalName.ToString()!="mtcac_activitycalendarsettings" || eachEntity.LogicalName.ToString() == "queue" || eachEntity.LogicalName.ToString() == "equipment" || eachEntity.LogicalName.ToString() == "recurringappointmentmaster" || eachEntity.LogicalName.ToString() == "lantebex_licensing")
                            {
                                listBoxItem.Key = eachEntity.LogicalName.ToString();
                                
                                break;
                            }
                         
                            
                        }
                    }


                    Temp.Add(listBoxItem);
                }
                // The list is sorted by stored name. For example, records read in the order
                // contact, account are listed as account, contact.
                ListboxCollection = ServerUtility.ToObservableCollection<ListBoxItemsModel>(Temp.OrderBy(a =>a.Value));
                
            }
            // The picker is built after the list because it leaves out every entity that is
            // already listed.
            settComboboxdata();
        }


        #endregion
        #region Dialog and ComboBox Bindings

        /// <summary>
        /// To get all Multi-Select Logical Names from Check Box
        /// Dialog Mult Selection..
        /// </summary>
        public void settComboboxdata()
        {
            // ComboboxItems is first set to an empty collection and then swapped for the finished
            // list, so the view receives the new set in one change.
            ComboboxItems = new ObservableCollection<ComboBoxItemsModel>();

            ObservableCollection<ComboBoxItemsModel> TempComboboxItems = new ObservableCollection<ComboBoxItemsModel>();
            // Entities is re-sorted by display label so the picker appears in alphabetical order.
            Entities = ServerUtility.ToObservableCollection<EntityMetadata>(Entities.OrderBy(e => e.DisplayName.UserLocalizedLabel.Label));
            foreach (EntityMetadata entity in Entities)
            {
                ComboBoxItemsModel entityData = new ComboBoxItemsModel();
                // Value is the display label shown to the user, and Key is the logical name that
                // Add_Button matches against Entities.
                entityData.IsChecked = false;
                entityData.Value = entity.DisplayName.UserLocalizedLabel.Label.ToString();
                entityData.Key = entity.LogicalName.ToString();
               
    
                    // Searches the existing list linearly by stored name. An entity found there is
                    // not offered again.
                    bool blnFound=false;
                    for (short i = 0; i < ListboxCollection.Count; i++)
                    {
                        if(ListboxCollection.Count>0 && ListboxCollection[i].Value!=null)
                            {
                                if ( ListboxCollection[i].Value.ToString() == entity.LogicalName.ToString())
                                {
                                    blnFound = true;
                                    break;
                                
                                }
                            }
                     }
                    

                    if(blnFound==false)
                    {
                        // These five logical names are never offered as targets. For example, with
                        // Entities account, contact and queue and with account already listed, the
                        // picker ends up holding contact only.
                        if (entity.LogicalName.ToString() != "mtcac_activitycalendarsettings" && entity.LogicalName.ToString()!="queue" && entity.LogicalName.ToString()!="equipment" && entity.LogicalName.ToString()!="recurringappointmentmaster" && entity.LogicalName.ToString() != "lantebex_licensing" )
                    {
                    TempComboboxItems.Add(entityData);
                    }

                    }
                       
                   
                    
              
           
            }

            ComboboxItems = TempComboboxItems;
            // Clears the picker selection and moves the status from retrieving to ready. This is
            // the last step of the load chain.
            SelectedIndex = -1;
            ShowRetrievingIndicatort = false;
            ShowDataSettingCompletedIndicatort = true;
          
          
        }
        #endregion

        #region Commands To Add,Cancel,Update and Remove


        
        
        /// <summary>
        /// CheckBox Values to get All the MultiSelcet Logical Names
        /// </summary>
        /// <param name="sender"></param>
        private void Chk_CheckedUnchecked(object sender)
        {
            // Only the checkbox whose content is All acts here: checking it ticks every other
            // picker item and unchecking it clears them. Any other checkbox leaves the items
            // unchanged in this handler.
            if ((sender as CheckBox).Content.ToString() == "All" && (sender as CheckBox).IsChecked == true)
            {
                foreach (var item in ComboboxItems)
                {

                    if (item.Value != "All")
                        item.IsChecked = true;
                }
            }
            if ((sender as CheckBox).Content.ToString() == "All" && (sender as CheckBox).IsChecked == false)
            {
                foreach (var item in ComboboxItems)
                {
                    if (item.Value != "All")
                        item.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// ActivityCalendar Button Code to Add
        /// </summary>
        /// <param name="sender"></param>
        private void Add_Button(object  sender)
        {
            // At least one location must be ticked. Otherwise a message is shown and nothing is
            // changed.
            if (ButtonCreationForm == true || ButtonCreationHome == true || ButtonCreationSubGrid == true)
            {
                ShowDataSettingCompletedIndicatort = false;
                ShowBusyIndicator = true;
                List<EntityRibbon> entityRibbonCollections = new List<EntityRibbon>();
                // New targets are the picker items whose IsChecked is set. With none, a message is
                // shown and the ready panel comes back.
                List<ComboBoxItemsModel> selectedItems = ComboboxItems.Where(i => i.IsChecked).ToList();
                short Cb_count = 0;
               
                if (selectedItems.Count > 0)
                {


                    // Ribbon XML templates for the three locations. Each location contributes one
                    // CustomAction, one CommandDefinition and one EnableRule, tied together by
                    // command names and enable-rule ids. The {0} placeholders are kept as written,
                    // and the same element instances are added to every entity's lists.
                    XElement elCustomAction = XElement.Parse(@"<CustomAction Id=""Mscrm.Form.{0}.MainTab.Collaborate.ActivityCalendarButton.CustomAction"" Location=""Mscrm.Form.{0}.MainTab.Collaborate.Controls._children"">
                    <CommandUIDefinition>
                      <Button Id=""Mscrm.Form.{0}.MainTab.Collaborate.ActivityCalendarButton"" Command=""FormButtonCommand"" Sequence=""90"" ToolTipTitle=""Activity Calendar"" LabelText=""Activity Calendar"" ToolTipDescription=""Activity Calendar"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
                    </CommandUIDefinition>
                    </CustomAction>");

                    XElement elHomeGridAction = XElement.Parse(@"<CustomAction Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.CustomAction"" Location=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.Controls._children"" Sequence=""30"">
                        <CommandUIDefinition>
        <Button Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName"" Command=""HomeGridButtonCommand"" Sequence=""90"" ToolTipTitle=""Activity Calendar"" LabelText=""Activity Calendar"" ToolTipDescription=""Activity Calendar"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
                            
                       </CommandUIDefinition>
                    </CustomAction>");

                    XElement elSubGridAction = XElement.Parse(@"<CustomAction Id=""{0}.SubGridcustomActionid"" Location=""Mscrm.SubGrid.{0}.MainTab.Collaborate.Controls._children"">
      <CommandUIDefinition>
        <Button Id=""{0}SubgridButtonid"" Command=""SubgridButtonCommand"" Sequence=""100"" ToolTipTitle=""Activity Calendar"" LabelText=""Activity Calendar"" ToolTipDescription=""Activity Calendar"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
      </CommandUIDefinition>
    </CustomAction>");


                    //*************command Defitnation using
                    XElement elFormDefinition = XElement.Parse(@"<CommandDefinition Id=""FormButtonCommand"">
                    <EnableRules>
                    <EnableRule Id=""Mscrm.Form.{0}.MainTab.Collaborate.ActivityCalendarButton.Command.EnableRule.FormStateRule"" />
                    </EnableRules>
                    <DisplayRules></DisplayRules>
                    <Actions>
 <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                        <CrmParameter Value=""PrimaryItemIds"" />
                        <CrmParameter Value=""PrimaryEntityTypeName"" />
                        <CrmParameter Value=""PrimaryEntityTypeCode"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                    XElement elGridDefinition = XElement.Parse(@"<CommandDefinition Id=""HomeGridButtonCommand"">
                    <EnableRules>
                        <EnableRule Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.SelectionCountRule"" />
                    </EnableRules>
                    <DisplayRules></DisplayRules>
                    <Actions>
                       <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                        <CrmParameter Value=""SelectedControlSelectedItemIds"" />
                        <CrmParameter Value=""SelectedEntityTypeName"" />
                        <CrmParameter Value=""SelectedEntityTypeCode"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                    XElement elSubGridDefinition = XElement.Parse(@"<CommandDefinition Id=""SubgridButtonCommand"">
                   <EnableRules>
                        <EnableRule Id=""Mscrm.SubGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.Command.EnableRule.SelectionCountRule"" />
                    </EnableRules>
                      <DisplayRules/>
                       <Actions>
                       <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                        <CrmParameter Value=""SelectedControlSelectedItemIds"" />
                        <CrmParameter Value=""SelectedEntityTypeName"" />
                         <CrmParameter Value=""SelectedEntityTypeCode"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                    //**********Here  Enable rule using
                    XElement FormState = XElement.Parse(@"<EnableRule Id=""Mscrm.Form.{0}.MainTab.Collaborate.ActivityCalendarButton.Command.EnableRule.FormStateRule"">
                    <FormStateRule State=""Create"" Default=""false"" InvertResult=""true"" />
                    </EnableRule>");

                    XElement HomeGridState = XElement.Parse(@"<EnableRule Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.SelectionCountRule"">
                    <SelectionCountRule Maximum=""1"" Minimum=""1"" AppliesTo=""SelectedEntity"" />
                </EnableRule>");
                    XElement Subgridstate = XElement.Parse(@"<EnableRule Id=""Mscrm.SubGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.Command.EnableRule.SelectionCountRule"">
                    <SelectionCountRule Maximum=""1"" Minimum=""1"" AppliesTo=""SelectedEntity"" />
                </EnableRule>");
                    
                    // The CB arrays are sized to the number of checked items and filled in pick
                    // order through Cb_count. For example, two checked items that both match
                    // Entities leave Cb_count at 2 with both slots set.
                    CB_EntityName = new string[selectedItems.Count];
                    CB_EntityLogicalName = new string[selectedItems.Count];
                    LB_EntityName = new string[ListboxCollection.Count];
                    LB_EntityLogicalName = new string[ListboxCollection.Count];
                    EntityName = new string[selectedItems.Count + ListboxCollection.Count];
                    EntityLogicalName = new string[selectedItems.Count + ListboxCollection.Count];
                    // Entities that already have the button are rebuilt from their stored flags,
                    // so the list passed to Import holds them alongside the new picks.
                    if (ListboxCollection.Count > 0)
                    {
                        for (short i = 0; i < ListboxCollection.Count; i++)
                        {
                            foreach (EntityMetadata eachEntity in Entities)
                            {
                                if (ListboxCollection[i].Key == eachEntity.LogicalName.ToString())
                                {
                                    bool ischkForm = false;
                                    bool ischkHome = false;
                                    bool ischkSubgrid = false;
                                    if (ActivityCalendarSettingsRecordColl.Count > 0)
                                    {
                                        // The flags come from the settings record with the same
                                        // name, and a later match overwrites an earlier one. With
                                        // no match all three stay false, and the entity is added
                                        // with empty XML lists.
                                        for (short j = 0; j < ActivityCalendarSettingsRecordColl.Count; j++)
                                        {
                                            if (ActivityCalendarSettingsRecordColl[j].Name == eachEntity.LogicalName.ToString())
                                            {
                                                ischkForm = ActivityCalendarSettingsRecordColl[j].IsForm;
                                                ischkHome = ActivityCalendarSettingsRecordColl[j].IsHome;
                                                ischkSubgrid = ActivityCalendarSettingsRecordColl[j].IsSubGrid;
                                            }
                                        }
                                    }


                                    //***Command Check property
                                    EntityRibbon entity = new EntityRibbon();
                                    entity.EntityName = eachEntity.SchemaName.ToString();
                                    entity.LogicalName = eachEntity.LogicalName.ToString();
                                    // Every EntityRibbon built in this class gets Maingrid true
                                    // and Subgrid false.
                                    entity.Maingrid = true;
                                    entity.Subgrid = false;
                                    entity.CustomAction = new List<XElement>();
                                    entity.CommandDefinition = new List<XElement>();
                                    entity.EnableRule = new List<XElement>();
                                    // Each ticked location adds its three elements. For example, a
                                    // record with the form and home flags set gets two custom
                                    // actions, two command definitions and two enable rules.
                                    if (ischkForm == true)
                                    {
                                        entity.CustomAction.Add(elCustomAction);
                                        entity.CommandDefinition.Add(elFormDefinition);
                                        entity.EnableRule.Add(FormState);
                                    }
                                    if (ischkHome == true)
                                    {
                                        entity.CustomAction.Add(elHomeGridAction);
                                        entity.CommandDefinition.Add(elGridDefinition);
                                        entity.EnableRule.Add(HomeGridState);
                                    }
                                    if (ischkSubgrid == true)
                                    {
                                        entity.CustomAction.Add(elSubGridAction);
                                        entity.CommandDefinition.Add(elSubGridDefinition);
                                        entity.EnableRule.Add(Subgridstate);
                                    }

                                    //***Command



                                    entityRibbonCollections.Add(entity);
                                    break;
                                }
                            }
                        }
                    }
                    // New picks take the current location checkboxes instead of stored flags.
                    // Their names go into the CB arrays, which resptoreturn reads.
                    for (short i = 0; i < selectedItems.Count; i++)
                    {

                        foreach (EntityMetadata eachEntity in Entities)
                        {
                            if (selectedItems[i].Key.ToString() == eachEntity.LogicalName.ToString())
                            {

                                //***Command Check property
                                EntityRibbon entity = new EntityRibbon();
                                entity.EntityName = eachEntity.SchemaName.ToString();
                                entity.LogicalName = eachEntity.LogicalName.ToString();
                                entity.Maingrid = true;
                                entity.Subgrid = false;
                                entity.CustomAction = new List<XElement>();
                                entity.CommandDefinition = new List<XElement>();
                                entity.EnableRule = new List<XElement>();
                                if (ButtonCreationForm == true)
                                {
                                    entity.CustomAction.Add(elCustomAction);
                                    entity.CommandDefinition.Add(elFormDefinition);
                                    entity.EnableRule.Add(FormState);
                                }
                                if (ButtonCreationHome == true)
                                {
                                    entity.CustomAction.Add(elHomeGridAction);
                                    entity.CommandDefinition.Add(elGridDefinition);
                                    entity.EnableRule.Add(HomeGridState);
                                }
                                if (ButtonCreationSubGrid == true)
                                {
                                    entity.CustomAction.Add(elSubGridAction);
                                    entity.CommandDefinition.Add(elSubGridDefinition);
                                    entity.EnableRule.Add(Subgridstate);
                                }
                              

                                //***Command

                                CB_EntityName[Cb_count] = eachEntity.SchemaName.ToString();
                                CB_EntityLogicalName[Cb_count] = eachEntity.LogicalName.ToString();
                                Cb_count++;
                                entityRibbonCollections.Add(entity);
                                break;

                            }
                        }
                    }
                    // Import runs only when at least one entry was built. It turns the busy panel
                    // into the import panel.
                    if (entityRibbonCollections.Count > 0)
                    {
                        
                        var serverUri = new Uri(ServerUtility.ServiceUrl);
                        LANTEBEX.RibbonEditor.RibbonEditor editor = new LANTEBEX.RibbonEditor.RibbonEditor();
                        ShowBusyIndicator = false;
                        ShowImporIndicatort = true;
                        // Import receives the fixed solution name, the complete ribbon list and
                        // resptoreturn as the completion callback.
                        editor.Import("MTCAC_ActivityCalendarSettings", entityRibbonCollections,
                            new LANTEBEX.RibbonEditor.RequestCompletedDel(resptoreturn), serverUri);
                    }


                }
                else
                {
                    MessageBox.Show("Check the checkbox of the requried/selected Item from the list of Entities");
                    ShowBusyIndicator = false;
                    ShowDataSettingCompletedIndicatort = true;
                }
            }
            else
            {
                MessageBox.Show("Please Select Checkbox Where we create Button");
            }
        }

        /// <summary>
        /// Add Button Responce Return
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
       
        public void resptoreturn(object sender, LANTEBEX.RibbonEditor.CRMService.ExecuteCompletedEventArgs e)
        {

            // Completion of Add's import. On success it keeps the solution zip when one was
            // requested, then creates one settings record per new pick with the current location
            // flags. Service_CreateComplete then restarts the load chain.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {
                    // Only the first result is checked for the SolutionZip key.
                    if (SolutionDownloadCheckBox == true && e.Result.Results[0].Key == "SolutionZip")
                    {
                        ByteArray = null;
                        ByteArray = (byte[])e.Result.Results[0].Value;
                        isDownloadActive = true;
                        ShowDownloadIndicatort = true;
                    }
                  
                      




                    #region Service
                    Uri organizationUri = new Uri(new Uri(ServerUtility.ServiceUrl) + "/XRMServices/2011/Organization.svc/web");
                    BasicHttpBinding binding = new BasicHttpBinding(Uri.UriSchemeHttps == organizationUri.Scheme ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
                    binding.MaxReceivedMessageSize = Int32.MaxValue;
                    binding.MaxBufferSize = Int32.MaxValue;
                    binding.SendTimeout = TimeSpan.FromMinutes(10);
                    binding.CloseTimeout = TimeSpan.FromMinutes(10);
                    binding.OpenTimeout = TimeSpan.FromMinutes(10);
                    binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
                    // The field gets a new client, and the create calls and the CreateCompleted
                    // handler below both use this instance.
                    service = new OrganizationServiceClient(binding, new EndpointAddress(organizationUri));

                    // For example, picks account and contact with only the form box ticked create
                    // two records: mtcac_name account with mtcac_form true and mtcac_homepage and
                    // mtcac_subgrid false, and the same for contact.
                    for (short inc = 0; inc < CB_EntityLogicalName.Length; inc++)
                    {
                        Entity entityRecord = new Entity();
                        entityRecord.LogicalName = "mtcac_activitycalendarsettings";
                        foreach (EntityMetadata eachEntity in Entities)
                        {


                            if (eachEntity.LogicalName.ToString() == CB_EntityLogicalName[inc].ToString())
                            {
                                entityRecord["mtcac_name"] = eachEntity.LogicalName.ToString();
                                entityRecord["mtcac_form"] = ButtonCreationForm;
                                entityRecord["mtcac_homepage"] = ButtonCreationHome;
                                entityRecord["mtcac_subgrid"] = ButtonCreationSubGrid;

                            }
                        }
                        // Creates are sent without waiting for each other. CreateCompleted fires
                        // once per record, and each successful one makes Service_CreateComplete
                        // reload.
                        service.CreateAsync(entityRecord);
                    }
                    service.CreateCompleted+=new EventHandler<CreateCompletedEventArgs>(Service_CreateComplete);

                    #endregion

                }
                else
                    MessageBox.Show("Error : \n" + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("Cancelled the request");
            }

        }

        /// <summary>
        /// Service_CreateComplete function reloads the data once the settings records are created.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Service_CreateComplete(object sender, CreateCompletedEventArgs e)
        {
            // A successful create restarts at the licence check, which reloads the metadata, the
            // settings records, the existing list and the picker.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {

                    IntializeCommands();
                   

                }
                else
                    MessageBox.Show("ErrorOccured :" + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("ErrorOccured");
            }

        }

        /// <summary>
        /// Remove the ActivityCalendar Button
        /// </summary>
        /// <param name="obj"></param>
       
        public void Remove(object obj)
        {
            // Remove needs an entity selected in the existing list. Otherwise it shows a message.
            if (ListboxSelected != null)
            {
                // The ready panel goes off and the busy panel on while the ribbon list is built.
                ShowDataSettingCompletedIndicatort = false;
                ShowBusyIndicator = true;
                // No location stays ticked, so ReteieveResponceReturn deletes the settings record.
                ButtonCreationForm = ButtonCreationHome = ButtonCreationSubGrid = false;
                List<EntityRibbon> removeRibbonCollections = new List<EntityRibbon>();

                // When the selected entity is the only listed one, Import receives a single bare
                // EntityRibbon with no names and no XML lists. resptoRemove then continues by
                // deleting its settings record.
                if (ListboxCollection.Count == 1 && (ListboxSelected != null && ListboxSelected.Key != null))
                {
                    EntityRibbon entityRibbon = new EntityRibbon();
                    entityRibbon.Maingrid = true;
                    entityRibbon.Subgrid = false;
                    removeRibbonCollections.Add(entityRibbon);
                    var serverUri = new Uri(ServerUtility.ServiceUrl);
                    LANTEBEX.RibbonEditor.RibbonEditor editor = new LANTEBEX.RibbonEditor.RibbonEditor();
                    ShowBusyIndicator = false;
                    ShowRemovingIndicatort = true;
                    editor.Import("MTCAC_ActivityCalendarSettings", removeRibbonCollections, new LANTEBEX.RibbonEditor.RequestCompletedDel(resptoRemove), serverUri);

                }
                else
                {

                    // With several listed entities, every entity except the selected one is
                    // rebuilt from its stored flags and imported. respReturntoRemove then deletes
                    // the selected entity's settings record.
                    bool ischkForm = false;
                    bool ischkHome = false;
                    bool ischkSubgrid = false;
                    ShowBusyIndicator = false;
                    ShowRemovingIndicatort = true;


                    //***Command XElements



                    XElement elCustomAction = XElement.Parse(@"<CustomAction Id=""Mscrm.Form.{0}.MainTab.Collaborate.ActivityCalendarButton.CustomAction"" Location=""Mscrm.Form.{0}.MainTab.Collaborate.Controls._children"">
                    <CommandUIDefinition>
                      <Button Id=""Mscrm.Form.{0}.MainTab.Collaborate.ActivityCalendarButton"" Command=""FormButtonCommand"" Sequence=""90"" ToolTipTitle=""Click"" LabelText=""Activity Calendar Button"" ToolTipDescription=""ActivityCalendarButton"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
                    </CommandUIDefinition>
                    </CustomAction>");

                    // These templates differ from Add_Button's in labels, tooltips and the form
                    // enable-rule id. All three commands here pass only the selected item ids and
                    // the type name.
                    XElement elHomeGridAction = XElement.Parse(@"<CustomAction Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.CustomAction"" Location=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.Controls._children"" Sequence=""30"">
                        <CommandUIDefinition>
        <Button Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName"" Command=""HomeGridButtonCommand"" Sequence=""90"" ToolTipTitle=""ActivityCalendarButton"" LabelText=""Activity Calendar Button"" ToolTipDescription=""ActivityCalendarButton"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
                            
                       </CommandUIDefinition>
                    </CustomAction>");

                    XElement elSubGridAction = XElement.Parse(@"<CustomAction Id=""{0}.SubGridcustomActionid"" Location=""Mscrm.SubGrid.{0}.MainTab.Collaborate.Controls._children"">
      <CommandUIDefinition>
        <Button Id=""{0}SubgridButtonid"" Command=""SubgridButtonCommand"" Sequence=""100"" ToolTipTitle=""ActivityCalendarButton"" LabelText=""ActivityCalendarButton"" ToolTipDescription=""ActivityCalendarButton"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
      </CommandUIDefinition>
    </CustomAction>");


                    //********Here using Command Definitions
                    XElement elFormDefinition = XElement.Parse(@"<CommandDefinition Id=""FormButtonCommand"">
                    <EnableRules>
                       <EnableRule Id=""Mscrm.Form.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.FormStateRule"" />
                    </EnableRules>
                    <DisplayRules></DisplayRules>
                    <Actions>
 <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                        <CrmParameter Value=""SelectedControlSelectedItemIds"" />
                        <CrmParameter Value=""SelectedEntityTypeName"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                    XElement elGridDefinition = XElement.Parse(@"<CommandDefinition Id=""HomeGridButtonCommand"">
                    <EnableRules>
                        <EnableRule Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.SelectionCountRule"" />
                    </EnableRules>
                    <DisplayRules></DisplayRules>
                    <Actions>
                       <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                        <CrmParameter Value=""SelectedControlSelectedItemIds"" />
                        <CrmParameter Value=""SelectedEntityTypeName"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                    XElement elSubGridDefinition = XElement.Parse(@"<CommandDefinition Id=""SubgridButtonCommand"">
                   <EnableRules>
                        <EnableRule Id=""Mscrm.SubGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.Command.EnableRule.SelectionCountRule"" />
                    </EnableRules>
                      <DisplayRules/>
                       <Actions>
                       <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                         <CrmParameter Value=""SelectedControlSelectedItemIds"" />
                        <CrmParameter Value=""SelectedEntityTypeName"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                    //**********Here are Enabled command
                    XElement FormState = XElement.Parse(@"<EnableRule Id=""Mscrm.Form.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.FormStateRule"">
                    <FormStateRule State=""Create"" Default=""false"" InvertResult=""true"" />
                    </EnableRule>");

                    XElement HomeGridState = XElement.Parse(@"<EnableRule Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.SelectionCountRule"">
                    <SelectionCountRule Maximum=""1"" Minimum=""1"" AppliesTo=""SelectedEntity"" />
                </EnableRule>");
                    XElement Subgridstate = XElement.Parse(@"<EnableRule Id=""Mscrm.SubGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.Command.EnableRule.SelectionCountRule"">
                    <SelectionCountRule Maximum=""1"" Minimum=""1"" AppliesTo=""SelectedEntity"" />
                </EnableRule>");


                    // For example, with account, contact and lead listed and contact selected,
                    // account and lead are rebuilt from their stored flags and contact is left
                    // out.
                    if (ListboxSelected != null && ListboxSelected.Key != null && ListboxCollection.Count > 1)
                    {
                        for (short i = 0; i < ListboxCollection.Count; i++)
                        {
                            // Items are compared by Key, so the selected entity's own item is
                            // skipped.
                            if (ListboxCollection[i].Key != ListboxSelected.Key.ToString())
                            {
                                foreach (EntityMetadata eachEntity in Entities)
                                {
                                    if (ListboxCollection[i].Key == eachEntity.LogicalName.ToString())
                                    {


                                        // Flags are reset for each entity so that one entity's
                                        // stored values cannot leak into the next when no record
                                        // matches.
                                        ischkForm = false;
                                        ischkHome = false;
                                        ischkSubgrid = false;
                                        if (ActivityCalendarSettingsRecordColl.Count > 0)
                                        {
                                            for (short j = 0; j < ActivityCalendarSettingsRecordColl.Count; j++)
                                            {
                                                if (ActivityCalendarSettingsRecordColl[j].Name == eachEntity.LogicalName.ToString())
                                                {
                                                    ischkForm = ActivityCalendarSettingsRecordColl[j].IsForm;
                                                    ischkHome = ActivityCalendarSettingsRecordColl[j].IsHome;
                                                    ischkSubgrid = ActivityCalendarSettingsRecordColl[j].IsSubGrid;


                                                }
                                            }
                                        }
                                        EntityRibbon entity = new EntityRibbon();
                                        entity.EntityName = eachEntity.SchemaName.ToString();
                                        entity.LogicalName = eachEntity.LogicalName.ToString();
                                        entity.Maingrid = true;
                                        entity.Subgrid = false;
                                        entity.CustomAction = new List<XElement>();
                                        entity.CommandDefinition = new List<XElement>();
                                        entity.EnableRule = new List<XElement>();
                                        if (ischkForm == true)
                                        {
                                            entity.CustomAction.Add(elCustomAction);
                                            entity.CommandDefinition.Add(elFormDefinition);
                                            entity.EnableRule.Add(FormState);
                                        }
                                        if (ischkHome == true)
                                        {
                                            entity.CustomAction.Add(elHomeGridAction);
                                            entity.CommandDefinition.Add(elGridDefinition);
                                            entity.EnableRule.Add(HomeGridState);
                                        }
                                        if (ischkSubgrid == true)
                                        {
                                            entity.CustomAction.Add(elSubGridAction);
                                            entity.CommandDefinition.Add(elSubGridDefinition);
                                            entity.EnableRule.Add(Subgridstate);
                                        }
                                        //***Command


                                        removeRibbonCollections.Add(entity);
                                        break;


                                    }
                                }
                            }
                        }
                        var serverUri = new Uri(ServerUtility.ServiceUrl);
                        LANTEBEX.RibbonEditor.RibbonEditor editor = new LANTEBEX.RibbonEditor.RibbonEditor();
                        ShowBusyIndicator = false;
                        ShowRemovingIndicatort = true;
                        // respReturntoRemove is the callback on this path, while the single-entity
                        // branch uses resptoRemove.
                        editor.Import("MTCAC_ActivityCalendarSettings", removeRibbonCollections, new LANTEBEX.RibbonEditor.RequestCompletedDel(respReturntoRemove), serverUri);

                    }


                }
            }
            else
            {
                MessageBox.Show("Select atleast one item from the list of Existing Entities");
            }


        }
        /// <summary>
        /// Responce return to remove activity Calendar Button from Entity
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void respReturntoRemove(object sender, LANTEBEX.RibbonEditor.CRMService.ExecuteCompletedEventArgs e)
        {
            // Shared completion for Remove's multi-entity import and Update's import. It keeps the
            // solution zip when one was requested, then queries the settings record named by the
            // selected item's Value. ReteieveResponceReturn then deletes or updates that record
            // according to the location flags.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {
                    if (SolutionDownloadCheckBox == true && e.Result.Results[0].Key == "SolutionZip")
                    {
                        ByteArray = null;
                        ByteArray = (byte[])e.Result.Results[0].Value;
                        isDownloadActive = true;
                        ShowDownloadIndicatort = true;
                    }
                   

                    QueryExpression query = new QueryExpression();

                    // Set the Query entity
                    query.EntityName = "mtcac_activitycalendarsettings";

                    // Dislay all columns
                    ColumnSet colSet = new ColumnSet();
                    colSet.AllColumns = true;
                    query.ColumnSet = colSet;

                    FilterExpression filterExp = new FilterExpression();
                    ConditionExpression condExpression;
                    condExpression = new ConditionExpression();
                    condExpression.AttributeName = "mtcac_name";
                    condExpression.Operator = ConditionOperator.Equal;
                    // The query matches on ListboxSelected.Value, the stored mtcac_name, so the
                    // selection must still be set when the import completes.
                    condExpression.Values.Add(ListboxSelected.Value.ToString());
                    

                    filterExp.Conditions.Add(condExpression);
                    query.Criteria = filterExp;
                    // Query using the query expression
                    Context.RetrieveMultiple(query, null, ReteieveResponceReturn);
                   

                }
                else
                    MessageBox.Show("Error occures while Importing : " + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("Cancelled the Importing");
            }

        }
        /// <summary>
        /// To delete the unused IsForm Home subgrid in CRM-backend
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void resptoRemove(object sender, AsyncCompletedEventArgs e)
        {
            // Completion of the single-entity remove import. It runs the same settings-record
            // query as respReturntoRemove but never keeps a solution zip.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {
                    QueryExpression query = new QueryExpression();

                    // Set the Query entity
                    query.EntityName = "mtcac_activitycalendarsettings";

                    // Dislay all columns
                    ColumnSet colSet = new ColumnSet();
                    colSet.AllColumns = true;
                    query.ColumnSet = colSet;

                    FilterExpression filterExp = new FilterExpression();
                    ConditionExpression condExpression;
                    condExpression = new ConditionExpression();
                    condExpression.AttributeName = "mtcac_name";
                    condExpression.Operator = ConditionOperator.Equal;
                    condExpression.Values.Add(ListboxSelected.Value.ToString());
                    
                    filterExp.Conditions.Add(condExpression);
                    query.Criteria = filterExp;
                    // Query using the query expression
                    Context.RetrieveMultiple(query, null, ReteieveResponceReturn);
                  

                }
                else
                    MessageBox.Show("Error occures while Importing : " + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("Cancelled the Importing");
            }
        }
        /// <summary>
        /// Retrieve Responce Return to delete unused record from table. 
        /// </summary>
        /// <param name="e"></param>
        /// <param name="ObjectState"></param>
        /// 
        public void ReteieveResponceReturn(System.ComponentModel.AsyncCompletedEventArgs e, object ObjectState)
        {
            // Changes the first record of the query result according to the location flags. All
            // three false deletes the record, and Remove always clears them before it starts.
            // Otherwise only the three flags are updated. Both paths end in a handler that
            // restarts the load chain.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {


                    #region Service
                    Uri organizationUri = new Uri(new Uri(ServerUtility.ServiceUrl) + "/XRMServices/2011/Organization.svc/web");
                    BasicHttpBinding binding = new BasicHttpBinding(Uri.UriSchemeHttps == organizationUri.Scheme ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
                    binding.MaxReceivedMessageSize = Int32.MaxValue;
                    binding.MaxBufferSize = Int32.MaxValue;
                    binding.SendTimeout = TimeSpan.FromMinutes(10);
                    binding.CloseTimeout = TimeSpan.FromMinutes(10);
                    binding.OpenTimeout = TimeSpan.FromMinutes(10);
                    binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
                    // This local client hides the service field inside this method. The delete or
                    // update call and its handler use it.
                    OrganizationServiceClient service = new OrganizationServiceClient(binding, new EndpointAddress(organizationUri));


                    #endregion
                    if (ButtonCreationForm == false && ButtonCreationHome == false && ButtonCreationSubGrid == false)
                    {
                        // The entity name and id both come from the first returned record, so at
                        // least one record must match the queried name.
                        service.DeleteAsync(((EntityCollection)(((ExecuteCompletedEventArgs)e).Result.Results[0]).Value).Entities[0].LogicalName.ToString(), ((EntityCollection)(((ExecuteCompletedEventArgs)e).Result.Results[0]).Value).Entities[0].Id);
                        service.DeleteCompleted+=new EventHandler<AsyncCompletedEventArgs>(Service_DeleteComplete);
                    }
                    else
                    {
                        // Only the three flags are sent, so the stored name and relation strings
                        // are not part of this update.
                        Entity entityRecord = new Entity();
                        entityRecord.LogicalName = ((EntityCollection)(((ExecuteCompletedEventArgs)e).Result.Results[0]).Value).Entities[0].LogicalName.ToString();
                        entityRecord.Id = ((EntityCollection)(((ExecuteCompletedEventArgs)e).Result.Results[0]).Value).Entities[0].Id;
                        entityRecord["mtcac_form"] = ButtonCreationForm;
                        entityRecord["mtcac_homepage"] = ButtonCreationHome;
                        entityRecord["mtcac_subgrid"] = ButtonCreationSubGrid;
                        service.UpdateAsync(entityRecord);
                        service.UpdateCompleted+=new EventHandler<AsyncCompletedEventArgs>(service_ACUpdateCompleted);

                    }
                }
                else
                    MessageBox.Show("Cancelled the Importing" + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("Cancelled the Importing" + e.UserState);
            }
        }

        /// <summary>
        /// service_ACUpdateCompleted is used to Update the ActivityCalendarsettings when user atleast want to
        /// unset one property
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        void service_ACUpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // After the flag update succeeds, the whole load chain reruns so the lists and
            // checkboxes show the stored state.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {

                    IntializeCommands();
                    

                }
                else
                    MessageBox.Show("ErrorOccured :" + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("ErrorOccured");
            }

        }

        // Responce of Delete For Internal small deletion...
        public void Service_DeleteComplete(object sender, AsyncCompletedEventArgs e)
        {
            // After a deletion the reload offers the entity in the picker again, because
            // settComboboxdata lists every allowed entity that has no record.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {

                    IntializeCommands();
                   
                }
                else
                    MessageBox.Show("ErrorOccured :" + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("ErrorOccured");
            }

        }

        public void Update(object obj)
        {
            // Update needs a selected existing entity and does nothing without one.
            if (ListboxSelected != null)
            {
                ShowDataSettingCompletedIndicatort = false;
                ShowBusyIndicator = true;
                List<EntityRibbon> updateRibbonCollections = new List<EntityRibbon>();
                //**Using XElements
                XElement elCustomAction = XElement.Parse(@"<CustomAction Id=""Mscrm.Form.{0}.MainTab.Collaborate.ActivityCalendarButton.CustomAction"" Location=""Mscrm.Form.{0}.MainTab.Collaborate.Controls._children"">
                    <CommandUIDefinition>
                      <Button Id=""Mscrm.Form.{0}.MainTab.Collaborate.ActivityCalendarButton"" Command=""FormButtonCommand"" Sequence=""90"" ToolTipTitle=""Click"" LabelText=""Activity Calendar Button"" ToolTipDescription=""ActivityCalendarButton"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
                    </CommandUIDefinition>
                    </CustomAction>");

                // These templates match Remove's, except that here the form command passes
                // PrimaryItemIds, PrimaryEntityTypeName and PrimaryEntityTypeCode, and the grid
                // commands also pass the type code.
                XElement elHomeGridAction = XElement.Parse(@"<CustomAction Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.CustomAction"" Location=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.Controls._children"" Sequence=""30"">
                        <CommandUIDefinition>
        <Button Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName"" Command=""HomeGridButtonCommand"" Sequence=""90"" ToolTipTitle=""ActivityCalendarButton"" LabelText=""Activity Calendar Button"" ToolTipDescription=""ActivityCalendarButton"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
                            
                       </CommandUIDefinition>
                    </CustomAction>");

                XElement elSubGridAction = XElement.Parse(@"<CustomAction Id=""{0}.SubGridcustomActionid"" Location=""Mscrm.SubGrid.{0}.MainTab.Collaborate.Controls._children"">
      <CommandUIDefinition>
        <Button Id=""{0}SubgridButtonid"" Command=""SubgridButtonCommand"" Sequence=""100"" ToolTipTitle=""ActivityCalendarButton"" LabelText=""ActivityCalendarButton"" ToolTipDescription=""ActivityCalendarButton"" Image16by16=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar16.png"" Image32by32=""$webresource:mtcac_/ActivityCalendar/Images/ActivityCalendar32.png"" TemplateAlias=""o1"" />
      </CommandUIDefinition>
    </CustomAction>");


                //********Here using Command Definitions
                XElement elFormDefinition = XElement.Parse(@"<CommandDefinition Id=""FormButtonCommand"">
                    <EnableRules>
                       <EnableRule Id=""Mscrm.Form.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.FormStateRule"" />
                    </EnableRules>
                    <DisplayRules></DisplayRules>
                    <Actions>
 <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                        <CrmParameter Value=""PrimaryItemIds"" />
                        <CrmParameter Value=""PrimaryEntityTypeName"" />
                        <CrmParameter Value=""PrimaryEntityTypeCode"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                XElement elGridDefinition = XElement.Parse(@"<CommandDefinition Id=""HomeGridButtonCommand"">
                    <EnableRules>
                        <EnableRule Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.SelectionCountRule"" />
                    </EnableRules>
                    <DisplayRules></DisplayRules>
                    <Actions>
                       <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                        <CrmParameter Value=""SelectedControlSelectedItemIds"" />
                        <CrmParameter Value=""SelectedEntityTypeName"" />
                         <CrmParameter Value=""SelectedEntityTypeCode"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                XElement elSubGridDefinition = XElement.Parse(@"<CommandDefinition Id=""SubgridButtonCommand"">
                   <EnableRules>
                        <EnableRule Id=""Mscrm.SubGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.Command.EnableRule.SelectionCountRule"" />
                    </EnableRules>
                      <DisplayRules/>
                       <Actions>
                       <JavaScriptFunction FunctionName=""OpenActivityCalendar"" Library=""$webresource:mtcac_/ActivityCalendar/JavaScripts/RibbonScripts.js"" >
                         <CrmParameter Value=""SelectedControlSelectedItemIds"" />
                        <CrmParameter Value=""SelectedEntityTypeName"" />
                        <CrmParameter Value=""SelectedEntityTypeCode"" />
                         </JavaScriptFunction>
                    </Actions>
                    </CommandDefinition>");

                //**********Here are Enabled command
                XElement FormState = XElement.Parse(@"<EnableRule Id=""Mscrm.Form.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.FormStateRule"">
                    <FormStateRule State=""Create"" Default=""false"" InvertResult=""true"" />
                    </EnableRule>");

                XElement HomeGridState = XElement.Parse(@"<EnableRule Id=""Mscrm.HomepageGrid.{0}.MainTab.Collaborate.ACTIVITYCALENDERNAME.Command.EnableRule.SelectionCountRule"">
                    <SelectionCountRule Maximum=""1"" Minimum=""1"" AppliesTo=""SelectedEntity"" />
                </EnableRule>");
                XElement Subgridstate = XElement.Parse(@"<EnableRule Id=""Mscrm.SubGrid.{0}.MainTab.Collaborate.ActivityCalendarButtonName.Command.EnableRule.SelectionCountRule"">
                    <SelectionCountRule Maximum=""1"" Minimum=""1"" AppliesTo=""SelectedEntity"" />
                </EnableRule>");
               
                // Set when the only listed entity ends up with no location. In that case the
                // solution is deleted instead of imported.
                bool isSolutionDeleteStarted = false;
                // Every listed entity is rebuilt. The selected one takes the current checkboxes,
                // and the others take their stored flags.
                for (short i = 0; i < ListboxCollection.Count; i++)
                {
                    foreach (EntityMetadata eachEntity in Entities)
                    {
                        if (ListboxCollection[i].Key == eachEntity.LogicalName.ToString())
                        {
                            bool ischkForm = false;
                            bool ischkHome = false;
                            bool ischkSubgrid = false;

                            if (ActivityCalendarSettingsRecordColl.Count > 0)
                            {
                                for (short j = 0; j < ActivityCalendarSettingsRecordColl.Count; j++)
                                {
                                    if (ActivityCalendarSettingsRecordColl[j].Name == eachEntity.LogicalName.ToString())
                                    {
                                        // For example, with contact selected and only Home ticked,
                                        // contact gets the home-grid elements only, while account
                                        // keeps whatever its record stores.
                                        if (ActivityCalendarSettingsRecordColl[j].Name == ListboxSelected.Key)
                                        {
                                            ischkForm = ButtonCreationForm;
                                            ischkHome = ButtonCreationHome;
                                            ischkSubgrid = ButtonCreationSubGrid;
                                        }
                                        else
                                        {

                                            ischkForm = ActivityCalendarSettingsRecordColl[j].IsForm;
                                            ischkHome = ActivityCalendarSettingsRecordColl[j].IsHome;
                                            ischkSubgrid = ActivityCalendarSettingsRecordColl[j].IsSubGrid;
                                        }
                                        // The first matching record is used.
                                        break;
                                    }
                                }
                            }
                            // An entity with no location left gets no entry, so its buttons are
                            // absent from the imported list.
                            if (ischkForm == true || ischkHome == true || ischkSubgrid == true)
                            {
                                EntityRibbon entity = new EntityRibbon();
                                entity.EntityName = eachEntity.SchemaName.ToString();
                                entity.LogicalName = eachEntity.LogicalName.ToString();
                                entity.Maingrid = true;
                                entity.Subgrid = false;

                                entity.CustomAction = new List<XElement>();
                                entity.CommandDefinition = new List<XElement>();
                                entity.EnableRule = new List<XElement>();
                                if (ischkForm == true)
                                {
                                    entity.CustomAction.Add(elCustomAction);
                                    entity.CommandDefinition.Add(elFormDefinition);
                                    entity.EnableRule.Add(FormState);
                                }
                                if (ischkHome == true)
                                {
                                    entity.CustomAction.Add(elHomeGridAction);
                                    entity.CommandDefinition.Add(elGridDefinition);
                                    entity.EnableRule.Add(HomeGridState);
                                }
                                if (ischkSubgrid == true)
                                {
                                    entity.CustomAction.Add(elSubGridAction);
                                    entity.CommandDefinition.Add(elSubGridDefinition);
                                    entity.EnableRule.Add(Subgridstate);
                                }
                                updateRibbonCollections.Add(entity);

                                //***Command
                                break;
                            }
                            else
                            {
                                // With a single listed entity and nothing ticked, the list is
                                // still empty. The ribbon editor is asked to delete the existing
                                // solution, and service_DeleteCompleted goes on to the settings
                                // record.
                                if (ListboxCollection.Count == 1)
                                {
                                    var serverUri = new Uri(ServerUtility.ServiceUrl);
                                    LANTEBEX.RibbonEditor.RibbonEditor editor = new LANTEBEX.RibbonEditor.RibbonEditor();
                                    isSolutionDeleteStarted = true;
                                    editor.getExistingSolutionToDelete("MTCAC_ActivityCalendarSettings", updateRibbonCollections, new LANTEBEX.RibbonEditor.RequestCompletedDelete(service_DeleteCompleted), serverUri);
                                }
                            }


                        }

                    }
                }
                // Otherwise the built list is imported. respReturntoRemove then updates the
                // selected entity's record, or deletes it when no location is ticked.
                if (isSolutionDeleteStarted == false)
                {
                    var serverUri = new Uri(ServerUtility.ServiceUrl);
                    LANTEBEX.RibbonEditor.RibbonEditor editor = new LANTEBEX.RibbonEditor.RibbonEditor();
                    editor.Import("MTCAC_ActivityCalendarSettings", updateRibbonCollections, new LANTEBEX.RibbonEditor.RequestCompletedDel(respReturntoRemove), serverUri);
                }
               
                // The status panels switch right after the request is sent. The result arrives
                // later through the callbacks.
                ShowBusyIndicator = false;
                ShowRemovingIndicatort = true;
            }
           
        }
        
        /// <summary>
        /// Delete completed is used to delete the Enity LogicalName from
        /// ActivitySettings...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
      
        void service_DeleteCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Runs after the solution for the last entity is deleted. It queries that entity's
            // settings record, and ReteieveResponceReturn deletes it because all three flags are
            // false on this path.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {


                    QueryExpression query = new QueryExpression();

                    // Set the Query entity
                    query.EntityName = "mtcac_activitycalendarsettings";

                    // Dislay all columns
                    ColumnSet colSet = new ColumnSet();
                    colSet.AllColumns = true;
                    query.ColumnSet = colSet;

                    FilterExpression filterExp = new FilterExpression();
                    ConditionExpression condExpression;
                    condExpression = new ConditionExpression();
                    condExpression.AttributeName = "mtcac_name";
                    condExpression.Operator = ConditionOperator.Equal;
                    condExpression.Values.Add(ListboxSelected.Value.ToString());
                    filterExp.Conditions.Add(condExpression);
                    query.Criteria = filterExp;
                    // Query using the query expression
                    Context.RetrieveMultiple(query, null, ReteieveResponceReturn);



                }
                else
                    MessageBox.Show("ErrorOccured :" + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("ErrorOccured");
            }
        }

        /// <summary>
        /// Save Relations to ActivityCalendarsettings...
        /// </summary>
        /// <param name="obj"></param>
        public void Save(object obj)
        {

            // Save writes the ticked relation attributes of the selected entity to its settings
            // record.
            ActivityCalendarSettings activityCalendarSettingsRecord = new ActivityCalendarSettings();
            string OneToManyRelations=string.Empty;
            string ManyToOneRelations=string.Empty;
                // Ticked attributes are appended as entity:attribute; to one of two strings
                // according to direction. For example, group account with parentcustomerid ticked
                // (many-to-one) and group task with regardingobjectid ticked (one-to-many) give
                // ManyToOneRelations account:parentcustomerid; and OneToManyRelations
                // task:regardingobjectid;.
                foreach (var Rels in RelationsColl)
                {
                    var checkedAttributes = Rels.AttributesColl.Where(r => r.Ischecked == true);
                    foreach (var relAtt in checkedAttributes)
                    {
                        if (relAtt.IsOnetoMany == true)
                        {
                            OneToManyRelations = OneToManyRelations + Rels.Entityname + ":" + relAtt.Attribute + ";";
                        }
                        else
                        {
                            ManyToOneRelations = ManyToOneRelations + Rels.Entityname + ":" + relAtt.Attribute + ";";
                        }
                    }
                            

                 }
                if (OneToManyRelations != null || ManyToOneRelations != null)
                    {
                        // The target is the stored record whose Name equals the selected Key, and
                        // a later match overwrites an earlier one.
                        if (ActivityCalendarSettingsRecordColl.Count > 0)
                        {
                            for (short i = 0; i < ActivityCalendarSettingsRecordColl.Count; i++)
                            {
                                if (ActivityCalendarSettingsRecordColl[i].Name == ListboxSelected.Key.ToString())
                                {
                                    activityCalendarSettingsRecord = ActivityCalendarSettingsRecordColl[i];
                                }
                            }
                        }
                    }
                if (activityCalendarSettingsRecord != null)
                    {
                        #region Service
                        Uri organizationUri = new Uri(new Uri(ServerUtility.ServiceUrl) + "/XRMServices/2011/Organization.svc/web");
                        BasicHttpBinding binding = new BasicHttpBinding(Uri.UriSchemeHttps == organizationUri.Scheme ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
                        binding.MaxReceivedMessageSize = Int32.MaxValue;
                        binding.MaxBufferSize = Int32.MaxValue;
                        binding.SendTimeout = TimeSpan.FromMinutes(10);
                        binding.CloseTimeout = TimeSpan.FromMinutes(10);
                        binding.OpenTimeout = TimeSpan.FromMinutes(10);
                        binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
                        OrganizationServiceClient service = new OrganizationServiceClient(binding, new EndpointAddress(organizationUri));
                        // Both strings are sent, so the stored relations are replaced by exactly
                        // what is ticked now.
                        Entity entity = new Entity();
                        entity.LogicalName = "mtcac_activitycalendarsettings";
                        entity.Id = activityCalendarSettingsRecord.Id;
                        if (OneToManyRelations != null)
                            entity["mtcac_onetomanyrelations"] = OneToManyRelations;
                        if (ManyToOneRelations != null)
                            entity["mtcac_manytoonerelations"] = ManyToOneRelations;
                        // A local client sends the update. service_UpdateCompleted only reports
                        // the outcome and does not reload.
                        service.UpdateAsync(entity);
                        service.UpdateCompleted+=new EventHandler<AsyncCompletedEventArgs>(service_UpdateCompleted);
                        #endregion
                       
                        activityCalendarSettingsRecord.OnetoNRelation = OneToManyRelations;
                        activityCalendarSettingsRecord.NtoOneRelation = ManyToOneRelations;
                    }

                  
        }

        /// <summary>
        /// service Update Complete is used to for Notifying ..
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void service_UpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Shows a message for success, error or cancellation. The lists are not reloaded here.
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {

                    MessageBox.Show("Record Updated With Relation Data");
                    

                }
                else
                    MessageBox.Show("ErrorOccured :" + e.Error.Message.ToString());
            }
            else
            {
                MessageBox.Show("ErrorOccured");
            }

        }


        
        /// <summary>
        /// To Select Relationship attributes...
        /// </summary>
        /// <param name="sender"></param>
        private void selctionOnChangeOfAttributeCombobox(object sender)
        {
        }



        /// <summary>
        /// Retrieve relations funciton fot getting Relations And Attributes
        /// For the Selected Relations.....Done through Lambada ...
        /// </summary>
        /// <param name="obj"></param>
        public void Relations(object obj)
        {
            // Shows the relations panel and requests the full metadata of the selected entity,
            // with ReqCompleted as the callback.
            if (ListboxSelected != null)
            {
                
                try
                {
                    IsRelationVisiable = true;
                    IsRelationAttVisible = false;
                    ShowDataSettingCompletedIndicatort = false;
                    ShowBusyIndicator = true;
                    // The list item's Key is the logical name sent in the request. The catch
                    // restores the ready panel when starting the request throws.
                    Context.RetrieveEntityMetadata(ListboxSelected.Key.ToString(), new RequestCompleted(ReqCompleted));
                }
                catch (Exception ex)
                {
                    ShowBusyIndicator = false;
                    ShowDataSettingCompletedIndicatort = true;
                    MessageBox.Show("Error : \n" + ex.Message);
                }
            }
        }

        
        /// <summary>
        /// To Get the Request back when request Completes
        /// </summary>
        /// <param name="e"></param>
        /// <param name="ObjectState"></param>

        public void ReqCompleted(System.ComponentModel.AsyncCompletedEventArgs e, object ObjectState)
        {
            // Builds RelationsColl from the selected entity's relationships, grouped by the entity
            // on the other side. It then ticks the attributes already stored in that entity's
            // settings record.
            ObservableCollection<OneToManyRelationshipMetadata> manyToOneRelation;
            ObservableCollection<OneToManyRelationshipMetadata> oneToManyRelation;

            // A fresh collection is created each time, so groups from a previously selected entity
            // do not carry over.
            RelationsColl = new ObservableCollection<Relationships>();

            // The response carries the metadata under its EntityMetadata key.
            EntityMetadata entityMetadata = (EntityMetadata)((ExecuteCompletedEventArgs)e).Result["EntityMetadata"];
      
            // ManyToOneRelationships are lookups on the selected entity that point to other
            // entities. OneToManyRelationships are lookups on other entities that point to the
            // selected one.
            manyToOneRelation = entityMetadata.ManyToOneRelationships;
            oneToManyRelation = entityMetadata.OneToManyRelationships;
            if (manyToOneRelation != null && manyToOneRelation.Count > 0)
            {
                for (int i = 0; i < manyToOneRelation.Count; i++)
                {
                    // Request Condition
                    Relationships relationship;
                    var tempentity = new
                    {
                        ReferenceEntity = manyToOneRelation[i].ReferencedEntity,
                        ReferencingEntity = manyToOneRelation[i].ReferencingEntity,
                        ReferencedAttribute = manyToOneRelation[i].ReferencedAttribute,
                        ReferencingAttribute = manyToOneRelation[i].ReferencingAttribute
                    };

                    // Many-to-one pass: it keeps relations where the selected entity is the
                    // referencing side and the referenced entity is in Entities and differs from
                    // the selected one. The attribute kept is the lookup on the selected entity,
                    // with IsOnetoMany false.
                    if (tempentity.ReferencingEntity == ListboxSelected.Key.ToString())
                    {
                        bool blnFound = false;
                        foreach (EntityMetadata mdata in Entities)
                        {
                            if (mdata.LogicalName.ToString() == tempentity.ReferenceEntity)
                                blnFound = true;

                        }
                        if (blnFound == true)
                        {
                            if (tempentity.ReferenceEntity != tempentity.ReferencingEntity)
                            {
                                // An existing group for the referenced entity receives the new
                                // attribute; otherwise a new group is created. RelationsColl
                                // therefore holds at most one group per entity name. For example,
                                // two lookups from the selected entity to account give one account
                                // group with both attribute names.
                                if (RelationsColl != null && RelationsColl.Count > 0)
                                {
                                    Relationships rset = RelationsColl.FirstOrDefault(o => o.Entityname == tempentity.ReferenceEntity);
                                    if (rset != null)
                                    {
                                        RelatAttributes att = new RelatAttributes();
                                        att.Attribute = tempentity.ReferencingAttribute;
                                        att.IsOnetoMany = false;
                                        att.Ischecked = false;
                                        rset.AttributesColl.Add(att);
                                      
                                    }
                                    else
                                    {
                                        relationship = new Relationships();
                                        relationship.Entityname = tempentity.ReferenceEntity;
                                        if (relationship.AttributesColl == null)
                                        {
                                            // AttributesColl is created on demand for a new group
                                            // before its first attribute is added.
                                            relationship.AttributesColl = new ObservableCollection<RelatAttributes>();
                                        }
                                        RelatAttributes att = new RelatAttributes();
                                        att.Attribute = tempentity.ReferencingAttribute;
                                        att.IsOnetoMany = false;
                                        att.Ischecked = false;
                                        relationship.AttributesColl.Add(att);
                                        RelationsColl.Add(relationship);
                                    }
                                }
                                else
                                {
                                    relationship = new Relationships();
                                    relationship.Entityname = tempentity.ReferenceEntity;
                                    if (relationship.AttributesColl == null)
                                    {
                                        relationship.AttributesColl = new ObservableCollection<RelatAttributes>();
                                    }
                                    RelatAttributes att = new RelatAttributes();
                                    att.Attribute = tempentity.ReferencingAttribute;
                                    att.IsOnetoMany = false;
                                    att.Ischecked = false;
                                    relationship.AttributesColl.Add(att);
                                    RelationsColl.Add(relationship);
                                }
                            }
                        }
                    }
                }
            }
            if (oneToManyRelation != null && oneToManyRelation.Count > 0)
            {
                
                    for (int i = 0; i < oneToManyRelation.Count; i++)
                    {
                        // Request Condition
                        Relationships relationship;
                        var tempentity = new
                        {
                            ReferencedEntity = oneToManyRelation[i].ReferencedEntity,
                            ReferencingEntity = oneToManyRelation[i].ReferencingEntity,
                            ReferencedAttribute = oneToManyRelation[i].ReferencedAttribute,
                            ReferencingAttribute = oneToManyRelation[i].ReferencingAttribute
                        };

                        // One-to-many pass: it keeps relations where the selected entity is the
                        // referenced side and the referencing entity is in Entities.
                        // Self-relations are not excluded here. The attribute kept is the child's
                        // lookup, with IsOnetoMany true, and it may join a group created by the
                        // many-to-one pass.
                        if (tempentity.ReferencedEntity == ListboxSelected.Key.ToString())
                        {
                            bool blnFound = false;
                            foreach (EntityMetadata mdata in Entities)
                            {
                                if (mdata.LogicalName.ToString() == tempentity.ReferencingEntity)
                                    blnFound = true;

                            }
                            if (blnFound == true)
                            {
                                if (RelationsColl != null && RelationsColl.Count > 0)
                                {
                                    Relationships rset = RelationsColl.FirstOrDefault(o => o.Entityname == tempentity.ReferencingEntity);
                                    if (rset != null)
                                    {
                                        RelatAttributes att = new RelatAttributes();
                                        att.Attribute = tempentity.ReferencingAttribute;
                                        att.IsOnetoMany = true;
                                        att.Ischecked = false;
                                        rset.AttributesColl.Add(att);
                          
                                    }
                                    else
                                    {
                                        relationship = new Relationships();
                                        relationship.Entityname = tempentity.ReferencingEntity;
                                        if (relationship.AttributesColl == null)
                                        {
                                            relationship.AttributesColl = new ObservableCollection<RelatAttributes>();
                                        }
                                        RelatAttributes att = new RelatAttributes();
                                        att.Attribute = tempentity.ReferencingAttribute;
                                        att.IsOnetoMany = true;
                                        att.Ischecked = false;
                                        relationship.AttributesColl.Add(att);
                                        RelationsColl.Add(relationship);
                                    }
                                }
                                else
                                {
                                    relationship = new Relationships();
                                    relationship.Entityname = tempentity.ReferencingEntity;
                                    if (relationship.AttributesColl == null)
                                    {
                                        relationship.AttributesColl = new ObservableCollection<RelatAttributes>();
                                    }
                                    RelatAttributes att = new RelatAttributes();
                                    att.Attribute = tempentity.ReferencingAttribute;
                                    att.IsOnetoMany = true;
                                    att.Ischecked = false;
                                    relationship.AttributesColl.Add(att);
                                    RelationsColl.Add(relationship);
                                }
                            }
                        }
                    }
                }
           
            
            
            // The busy indicator is cleared also when no relation was found.
            if (RelationsColl != null)
            {
                ShowBusyIndicator = false;
                ShowDataSettingCompletedIndicatort = true;
               
            }
                   
            // Stored selections are restored by parsing the record's two strings. Each
            // entity:attribute pair ticks the matching attribute in the matching group. For
            // example, account:parentcustomerid splits into account and parentcustomerid, finds
            // the account group and ticks that attribute.
            if (ActivityCalendarSettingsRecordColl.Count > 0)
            {
               
                for (short i = 0; i < ActivityCalendarSettingsRecordColl.Count; i++)
                {
                    if (ActivityCalendarSettingsRecordColl[i].Name == ListboxSelected.Key.ToString())
                    {
                        string OneRelations = ActivityCalendarSettingsRecordColl[i].OnetoNRelation;
                        string ManyRelations = ActivityCalendarSettingsRecordColl[i].NtoOneRelation;
                        string[] oneToManyEntries;
                        string[] manyToOneEntries;
                        if (!(OneRelations == string.Empty) && !(OneRelations == null))
                        {
                            oneToManyEntries = OneRelations.Split(';');
                            for (short l = 0; l < oneToManyEntries.Length; l++)
                            {
                                string[] eachRel = oneToManyEntries[l].Split(':');
                                // SingleOrDefault finds at most one group because group names are
                                // unique. A pair whose entity has no group is skipped.
                                Relationships rels = RelationsColl.SingleOrDefault(rs => rs.Entityname == eachRel[0]);
                                if (rels != null)
                                {
                                    RelatAttributes relatAttributes = rels.AttributesColl.FirstOrDefault(o => o.Attribute == eachRel[1]);
                                    relatAttributes.Ischecked = true;
                                }
                            }

                        }
                        if (!(ManyRelations == string.Empty) && !(ManyRelations == null))
                        {
                            manyToOneEntries = ManyRelations.Split(';');
                            for (short k = 0; k < manyToOneEntries.Length; k++)
                            {
                                string[] eachNto1Rel = manyToOneEntries[k].Split(':');
                                Relationships rels = RelationsColl.SingleOrDefault(rs => rs.Entityname == eachNto1Rel[0]);
                                if (rels != null)
                                {
                                    RelatAttributes relatAttributes = rels.AttributesColl.FirstOrDefault(o => o.Attribute == eachNto1Rel[1]);
                                    relatAttributes.Ischecked = true;
                                }
                            }
                        }
                    }
                }
            
            }
            
        }


        #endregion
        #region Intial Values Of Properties For Checkbox and Relations
        /// <summary>
        /// Resets the selection of the entities ComboBox.
        /// </summary>
        /// <param name="send"></param>
         public void selectiononChageOfComboBox(object send)
        {
            // Every selection change in the picker is reset to -1, so its selected item stays
            // empty. Entities are chosen through each item's IsChecked instead.
            SelectedIndex = -1;
        }
        /// <summary>
        /// Loads the button locations stored for the selected existing entity.
        /// </summary>
        /// <param name="sender"></param>
        public void selctionOnChangeOflistExisted(object sender)
        {
            // Hides the relation panels and loads the selected entity's stored location flags into
            // the three checkboxes, so Update starts from the stored state.
            if (ListboxSelected != null)
            {
                IsRelationVisiable = false;
                IsRelationAttVisible = false;

                listboxExistingCount++;
                if (ActivityCalendarSettingsRecordColl != null && ActivityCalendarSettingsRecordColl.Count > 0)
                {
                    for (var a = 0; a < ActivityCalendarSettingsRecordColl.Count; a++)
                    {
                        // Records are matched by stored name (Value), and the first match wins.
                        // With no matching record the checkboxes keep their previous values.
                        if (ActivityCalendarSettingsRecordColl[a].Name == ListboxSelected.Value)
                        {
                            prevName = ActivityCalendarSettingsRecordColl[a].Name;
                            // The prev fields keep a copy of the loaded name and flags.
                            ButtonCreationForm = prevIsForm = ActivityCalendarSettingsRecordColl[a].IsForm;
                            ButtonCreationHome = prevIsHome = ActivityCalendarSettingsRecordColl[a].IsHome;
                            ButtonCreationSubGrid = prevIsSubgrid = ActivityCalendarSettingsRecordColl[a].IsSubGrid;
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// On the Casade relationships to show the relation Entites...
        /// </summary>
        /// <param name="sender"></param>
        public void selctionOnChangeRelationEntity(object sender)
        {
            // Binds the attribute list of the chosen group and shows the attribute panel. Nothing
            // happens when the selection is cleared.
            if (SelectedRelationEntity != null)
            {
                SelcetedAtt = SelectedRelationEntity.AttributesColl;
                IsRelationAttVisible = true;
            }
        }

       
        /// <summary>
        /// To Cancel the Downloading...
        /// </summary>
        /// <param name="sender"></param>
        private void Cancel_Button(object sender)
        {
            // Clears the download state and unticks SolutionDownloadCheckBox, so the next import
            // keeps no zip unless the box is ticked again.
            isDownloadActive = false;
            SolutionDownloadCheckBox = false;
            ShowDownloadIndicatort = false;


        }


        /// <summary>
        /// To Cancel the IsDownload active...
        /// </summary>
        public void cancelisDownload()
        {

            // Performs the same reset as Cancel_Button but can be called directly, without a
            // command parameter.
            isDownloadActive = false;
            ShowDownloadIndicatort = false;
            SolutionDownloadCheckBox = false;

        }

   


        #endregion


        /// <summary>
        /// Raises PropertyChanged for the given property....
        /// </summary>
        /// <param name="property"></param>
        public void OnPropertyChanged(String property)
        {
            // Raises this class's own PropertyChanged event. The properties above notify through
            // NotifyPropertyChanged from BaseViewModel instead.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        /// <summary>
        /// It is used to Perform Operators only onNotifying the PropertyChanged...
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Commands

      /// <summary>
        /// Buttons used For Basic Commands are as follows...
        /// 1. AddButton.
        /// 2. UpdateButton.
        /// 3. AddRelationsButton.
        /// 4. SaveRelationButton.
        /// 5. MultySelectChk_CheckChaged ComboBox Items Selection Semi-Casadeing.
        /// 6.SelctionOnChangeOfComboBox to check against the Style properties.
        /// 7.SelctionOnChangeOflistExisted to select the support records from the list.
        /// 8.SelctionOnChangeRelationEntity to select the attributes from the RelationEntity.
        /// 9.SelctionOnChangeOfAttributeCombobox to show the Attributes on changing of Relations.
        /// </summary>
public  BaseCommand AddCommand
{
	// Every read of a command property returns a new BaseCommand that wraps its handler, with null
	// as the second argument.
	get{return new BaseCommand(Add_Button,null);}
}

public BaseCommand MultySelectChk
{
    // Chk_CheckedUnchecked casts its parameter to CheckBox, so this command expects the clicked
    // checkbox as its parameter.
    get { return new BaseCommand(Chk_CheckedUnchecked,null);}
}
public BaseCommand UpdateCommand
{
    // Runs Update, which rebuilds the ribbon list for every listed entity, using the current
    // checkboxes for the selected one.
    get { return new BaseCommand(Update,null); }
}

public BaseCommand GetRelationsCommand
{
    // Runs Relations, which starts the metadata request for the selected existing entity.
    get { return new BaseCommand(Relations,null);}
}

public BaseCommand SaveCommand
{
    // Runs Save, which writes the ticked relation attributes to the selected entity's settings
    // record.
    get { return new BaseCommand(Save,null);}
}
public BaseCommand CancelCommand
{
    // Runs Cancel_Button, which clears the pending download state.
    get { return new BaseCommand(Cancel_Button,null);}
}

public BaseCommand SelctionOnChangeOfComboBox
{
    get { return new BaseCommand(selectiononChageOfComboBox,null);}
}

public BaseCommand SelctionOnChangeOflistExisted
{
    // Runs selctionOnChangeOflistExisted, which loads the stored location flags of the new
    // selection.
    get { return new BaseCommand(selctionOnChangeOflistExisted,null);}
}
public BaseCommand SelctionOnChangeRelationEntity
{
    // Runs selctionOnChangeRelationEntity, which shows the attributes of the chosen relation
    // group.
    get { return new BaseCommand(selctionOnChangeRelationEntity,null);}
}

public BaseCommand SelctionOnChangeOfAttributeCombobox
{
    get { return new BaseCommand(selctionOnChangeOfAttributeCombobox,null);}
}
#endregion


    }
}
