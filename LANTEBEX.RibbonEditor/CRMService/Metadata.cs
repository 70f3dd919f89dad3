/*
 * Data contracts for the parts of CRM entity metadata that the client reads: names, display label,
 * two flags and the relationships. Both relationship lists hold OneToManyRelationshipMetadata; in
 * ManyToOneRelationships this entity is the referencing side, in OneToManyRelationships the
 * referenced side. EntityFilters picks which parts a metadata request fills.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace LANTEBEX.RibbonEditor.CRMService
{
    [DataContract(Namespace = XrmNamespaces.Metadata)]
    public class EntityMetadata
    {
        [DataMember]
        public Label DisplayName { get; set; }

        /// <summary>
        /// Nullable, so an omitted flag stays null; check HasValue before use.
        /// </summary>
        [DataMember]
        public bool? IsActivityParty { get; set; }

        [DataMember]
        public bool? IsValidForAdvancedFind { get; set; }

        [DataMember]
        public string LogicalName { get; set; }

        [DataMember]
        public ObservableCollection<OneToManyRelationshipMetadata> ManyToOneRelationships { get; set; }

        [DataMember]
        public ObservableCollection<OneToManyRelationshipMetadata> OneToManyRelationships { get; set; }

        [DataMember]
        public string SchemaName { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class Label
    {
        [DataMember]
        public LocalizedLabel UserLocalizedLabel { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class LocalizedLabel
    {
        [DataMember]
        public string Label { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Metadata)]
    public class OneToManyRelationshipMetadata
    {
        [DataMember]
        public string ReferencedAttribute { get; set; }

        [DataMember]
        public string ReferencedEntity { get; set; }

        [DataMember]
        public string ReferencingAttribute { get; set; }

        [DataMember]
        public string ReferencingEntity { get; set; }
    }

    /// <summary>
    /// What a metadata request returns of each entity.
    /// </summary>
    [Flags]
    [DataContract(Namespace = XrmNamespaces.Metadata)]
    public enum EntityFilters
    {
        /// <summary>
        /// Values combine by bitwise OR: Entity | Relationships is 9, serialized as the
        /// space-separated names "Entity Relationships".
        /// </summary>
        [EnumMember]
        Entity = 1,
        [EnumMember]
        Relationships = 8
    }
}
