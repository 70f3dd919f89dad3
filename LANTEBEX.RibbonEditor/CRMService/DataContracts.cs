/*
 * Data contracts that mirror the XML of the CRM 2011 Organization service, so WCF can serialize
 * requests and responses. Entities, requests and responses hold their named values in
 * DataCollection subclasses: lists of key-value pairs with dictionary-style lookup by linear
 * search. Since those values are typed as object, the KnownType list on KeyValuePair names the
 * concrete types they may hold. Contract namespaces come from XrmNamespaces, except
 * KeyValuePair's.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace LANTEBEX.RibbonEditor.CRMService
{
    /// <summary>
    /// The XML namespaces of the CRM 2011 Organization service contract.
    /// </summary>
    public static class XrmNamespaces
    {
        /// <summary>
        /// These strings must match the service's contract namespaces exactly, or the serializer
        /// does not match the elements it receives.
        /// </summary>
        public const string Services = "http://schemas.microsoft.com/xrm/2011/Contracts/Services";
        public const string Contracts = "http://schemas.microsoft.com/xrm/2011/Contracts";
        public const string Metadata = "http://schemas.microsoft.com/xrm/2011/Metadata";
    }

    /// <summary>
    /// A key and value pair as the service sends it. The values of a ParameterCollection travel as
    /// one of the known types below.
    /// </summary>
    [DataContract(Name = "KeyValuePairOf{0}{1}", Namespace = "http://schemas.datacontract.org/2004/07/System.Collections.Generic")]
    [KnownType(typeof(EntityCollection))]
    [KnownType(typeof(QueryExpression))]
    [KnownType(typeof(EntityMetadata))]
    [KnownType(typeof(EntityMetadata[]))]
    [KnownType(typeof(EntityFilters))]
    public class KeyValuePair<TKey, TValue>
    {
        /// <summary>
        /// DataContractSerializer needs no parameterless constructor, so this one is enough for
        /// both code and deserialization.
        /// </summary>
        public KeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// With string and object as type arguments, the contract name formats to
        /// KeyValuePairOfstringanyType, the ItemName the collections below use; members travel as
        /// key and value.
        /// </summary>
        [DataMember(Name = "key")]
        public TKey Key { get; set; }

        [DataMember(Name = "value")]
        public TValue Value { get; set; }
    }

    /// <summary>
    /// Named values, looked up by key.
    /// </summary>
    public class DataCollection : ObservableCollection<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Linear search; with duplicate keys, both this and the indexer see only the first match.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return this.Any(pair => pair.Key == key);
        }

        public object this[string key]
        {
            get
            {
                // First throws InvalidOperationException when no pair has the key, so check
                // ContainsKey first.
                return this.First(pair => pair.Key == key).Value;
            }
            set
            {
                // An existing key has its pair's Value changed in place, so no duplicate is added,
                // and no CollectionChanged is raised; a new key is appended.
                KeyValuePair<string, object> pair = this.FirstOrDefault(p => p.Key == key);
                if (pair == null)
                    Add(new KeyValuePair<string, object>(key, value));
                else
                    pair.Value = value;
            }
        }
    }

    /// <summary>
    /// Both collections serialize their items as KeyValuePairOfstringanyType in the Contracts
    /// namespace; only the collection name differs.
    /// </summary>
    [CollectionDataContract(Name = "AttributeCollection", Namespace = XrmNamespaces.Contracts, ItemName = "KeyValuePairOfstringanyType")]
    public class AttributeCollection : DataCollection
    {
    }

    [CollectionDataContract(Name = "ParameterCollection", Namespace = XrmNamespaces.Contracts, ItemName = "KeyValuePairOfstringanyType")]
    public class ParameterCollection : DataCollection
    {
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class Entity
    {
        public Entity()
        {
            // Starts empty so the indexer and GetAttributeValue work on a newly built entity.
            Attributes = new AttributeCollection();
        }

        [DataMember]
        public AttributeCollection Attributes { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string LogicalName { get; set; }

        /// <summary>
        /// Get throws for a missing attribute, as DataCollection's indexer does; set adds or
        /// replaces.
        /// </summary>
        public object this[string attributeName]
        {
            get { return Attributes[attributeName]; }
            set { Attributes[attributeName] = value; }
        }

        public T GetAttributeValue<T>(string attributeName)
        {
            // A missing attribute gives default(T), such as null for string or Guid.Empty for
            // Guid; a stored value of another type makes the cast throw InvalidCastException.
            return Attributes.ContainsKey(attributeName) ? (T)Attributes[attributeName] : default(T);
        }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class EntityCollection
    {
        public EntityCollection()
        {
            Entities = new ObservableCollection<Entity>();
        }

        [DataMember]
        public ObservableCollection<Entity> Entities { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class OrganizationRequest
    {
        [DataMember]
        public ParameterCollection Parameters { get; set; }

        [DataMember]
        public string RequestName { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class OrganizationResponse
    {
        [DataMember]
        public ParameterCollection Results { get; set; }

        public object this[string key]
        {
            // Throws when the response has no result under that key.
            get { return Results[key]; }
        }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class QueryExpression
    {
        [DataMember]
        public ColumnSet ColumnSet { get; set; }

        [DataMember]
        public FilterExpression Criteria { get; set; }

        [DataMember]
        public string EntityName { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class ColumnSet
    {
        /// <summary>
        /// AllColumns is the only member, so no column names can be listed.
        /// </summary>
        [DataMember]
        public bool AllColumns { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class FilterExpression
    {
        public FilterExpression()
        {
            Conditions = new ObservableCollection<ConditionExpression>();
        }

        [DataMember]
        public ObservableCollection<ConditionExpression> Conditions { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public class ConditionExpression
    {
        public ConditionExpression()
        {
            // Starts empty; with Equal, callers add the one value to compare against.
            Values = new ObservableCollection<object>();
        }

        [DataMember]
        public string AttributeName { get; set; }

        [DataMember]
        public ConditionOperator Operator { get; set; }

        [DataMember]
        public ObservableCollection<object> Values { get; set; }
    }

    [DataContract(Namespace = XrmNamespaces.Contracts)]
    public enum ConditionOperator
    {
        /// <summary>
        /// Serialized by its name, Equal, not by the number.
        /// </summary>
        [EnumMember]
        Equal = 0
    }
}
