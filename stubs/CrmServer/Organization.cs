// Part of the stand-in for the CRM 2011 Organization service: the organization's records, kept in
// memory for the life of the process, and its entities, read from metadata.xml.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using LANTEBEX.RibbonEditor.CRMService;

namespace CrmServer
{
    public class Organization
    {
        private readonly List<Entity> records = new List<Entity>();
        private readonly List<XElement> entities;

        public Organization(string metadataFile)
        {
            entities = XDocument.Load(metadataFile).Root.Elements("entity").ToList();
        }

        /// <summary>
        /// This stub always assigns a new Guid and ignores any Id set on the entity, unlike the CRM
        /// service, which keeps a supplied Id.
        /// </summary>
        public Guid Create(Entity entity)
        {
            RefuseLicence(entity);
            lock (records)
            {
                entity.Id = Guid.NewGuid();
                records.Add(entity);
                return entity.Id;
            }
        }

        public void Update(Entity entity)
        {
            RefuseLicence(entity);
            lock (records)
            {
                Entity record = Find(entity.LogicalName, entity.Id);
                foreach (var attribute in entity.Attributes)
                {
                    record[attribute.Key] = attribute.Value;
                }
            }
        }

        public void Delete(string entityName, Guid id)
        {
            lock (records)
            {
                records.Remove(Find(entityName, id));
            }
        }

        /// <summary>
        /// The records of the query's entity whose attributes equal the first value of every
        /// condition, with all their columns.
        /// </summary>
        public EntityCollection RetrieveMultiple(QueryExpression query)
        {
            lock (records)
            {
                EntityCollection result = new EntityCollection();
                // This stub ignores ColumnSet and returns every stored attribute, unlike the CRM
                // service, which returns only the requested columns.
                foreach (Entity record in records.Where(r => r.LogicalName == query.EntityName
                    && (query.Criteria == null || query.Criteria.Conditions.All(c => Equals(r.GetAttributeValue<object>(c.AttributeName), c.Values[0])))))
                {
                    result.Entities.Add(record);
                }
                return result;
            }
        }

        public OrganizationResponse Execute(OrganizationRequest request)
        {
            ParameterCollection results = new ParameterCollection();
            switch (request.RequestName)
            {
                case "RetrieveMultiple":
                    results["EntityCollection"] = RetrieveMultiple((QueryExpression)request.Parameters["Query"]);
                    break;
                case "RetrieveAllEntities":
                    // This stub ignores EntityFilters and never fills relationships here, unlike
                    // the CRM service, which returns them when the filter includes Relationships.
                    results["EntityMetadata"] = entities.Select(e => Describe(e, false)).ToArray();
                    break;
                case "RetrieveEntity":
                    string logicalName = (string)request.Parameters["LogicalName"];
                    XElement entity = entities.FirstOrDefault(e => (string)e.Attribute("logicalname") == logicalName);
                    if (entity == null)
                        throw new InvalidOperationException("Could not find entity with name " + logicalName + ".");
                    results["EntityMetadata"] = Describe(entity, true);
                    break;
                case "ImportSolution":
                    results["SolutionZip"] = ImportSolution((byte[])request.Parameters["CustomizationFile"]);
                    break;
                // Requests other than these four throw in this stub, while the CRM service
                // supports many more.
                default:
                    throw new InvalidOperationException("The request " + request.RequestName + " is not supported.");
            }
            return new OrganizationResponse { Results = results };
        }

        /// <summary>
        /// Reads the package's solution.xml and customizations.xml and keeps one "solution" record
        /// per unique name, updated in place when it exists.
        /// </summary>
        private byte[] ImportSolution(byte[] package)
        {
            XDocument solution = ReadPart(package, "solution.xml");
            // customizations.xml is only loaded to check that it exists and parses; none of its
            // customizations are applied, unlike a real import.
            ReadPart(package, "customizations.xml");
            XElement manifest = solution.Root.Element("SolutionManifest");
            string uniqueName = (string)manifest?.Element("UniqueName");
            if (string.IsNullOrEmpty(uniqueName))
                throw new InvalidOperationException("The solution file has no unique name.");
            string friendlyName = (string)manifest.Element("LocalizedNames")?.Element("LocalizedName")?.Attribute("description");
            lock (records)
            {
                Entity record = records.FirstOrDefault(r => r.LogicalName == "solution" && (string)r["uniquename"] == uniqueName);
                if (record == null)
                {
                    record = new Entity { LogicalName = "solution" };
                    record["uniquename"] = uniqueName;
                    Create(record);
                }
                record["friendlyname"] = friendlyName;
            }
            return package;
        }

        private static XDocument ReadPart(byte[] package, string name)
        {
            using (ZipArchive archive = new ZipArchive(new MemoryStream(package)))
            {
                ZipArchiveEntry entry = archive.GetEntry(name);
                if (entry == null)
                    throw new InvalidOperationException("The import file has no " + name + ".");
                using (Stream stream = entry.Open())
                {
                    return XDocument.Load(stream);
                }
            }
        }

        /// <summary>
        /// The metadata of one entity; its relationships are computed from the lookups of all
        /// entities.
        /// </summary>
        private EntityMetadata Describe(XElement entity, bool withRelationships)
        {
            string logicalName = (string)entity.Attribute("logicalname");
            EntityMetadata metadata = new EntityMetadata
            {
                LogicalName = logicalName,
                SchemaName = (string)entity.Attribute("schemaname"),
                IsActivityParty = (bool)entity.Attribute("activityparty"),
                IsValidForAdvancedFind = (bool)entity.Attribute("advancedfind"),
                DisplayName = new Label { UserLocalizedLabel = new LocalizedLabel { Label = (string)entity.Attribute("label") } }
            };
            if (withRelationships)
            {
                metadata.ManyToOneRelationships = new ObservableCollection<OneToManyRelationshipMetadata>(entity.Elements("lookup").Select(Relationship));
                metadata.OneToManyRelationships = new ObservableCollection<OneToManyRelationshipMetadata>(entities.Elements("lookup").Where(l => (string)l.Attribute("target") == logicalName).Select(Relationship));
            }
            return metadata;
        }

        private static OneToManyRelationshipMetadata Relationship(XElement lookup)
        {
            string target = (string)lookup.Attribute("target");
            return new OneToManyRelationshipMetadata
            {
                ReferencedEntity = target,
                ReferencedAttribute = target + "id",
                ReferencingEntity = (string)lookup.Parent.Attribute("logicalname"),
                ReferencingAttribute = (string)lookup.Attribute("attribute")
            };
        }

        private Entity Find(string entityName, Guid id)
        {
            Entity record = records.FirstOrDefault(r => r.LogicalName == entityName && r.Id == id);
            if (record == null)
                throw new InvalidOperationException(entityName + " With Id = " + id + " Does Not Exist");
            return record;
        }

        /// <summary>
        /// No licence record can be made here: the page's licence check always refuses.
        /// </summary>
        private static void RefuseLicence(Entity entity)
        {
            if (entity.LogicalName == "lantebex_licensing")
                throw new InvalidOperationException("Licence records cannot be created or changed in this organization.");
        }
    }
}
