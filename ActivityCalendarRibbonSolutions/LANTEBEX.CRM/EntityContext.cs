/*
 * Sends each request as a named Execute call on one OrganizationServiceClient per context. Each
 * public method builds an OrganizationRequest through NewRequest, adds its parameters and passes
 * it to Execute, which packs the caller's callback and state into the call's user state. The one
 * ExecuteCompleted handler, attached in the constructor, unpacks that pair, so concurrent requests
 * each reach their own callback.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using LANTEBEX.RibbonEditor.CRMService;

namespace LANTEBEX.CRM
{
    /// <summary>
    /// Callback handed the completion of an EntityContext request and the state given with it.
    /// </summary>
    public delegate void RequestCompleted(AsyncCompletedEventArgs e, object ObjectState);

    /// <summary>
    /// Sends Execute requests to the organization and hands each completion to the callback of
    /// its own call.
    /// </summary>
    public class EntityContext
    {
        private readonly OrganizationServiceClient service;

        private EntityContext(Uri serverUri)
        {
            Uri organizationUri = new Uri(serverUri + "/XRMServices/2011/Organization.svc/web");
            // HTTPS addresses use transport security; any other scheme uses
            // TransportCredentialOnly, which sends credentials without encrypting the messages.
            BasicHttpBinding binding = new BasicHttpBinding(Uri.UriSchemeHttps == organizationUri.Scheme ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
            // Raised from the default of 65536 bytes so that large responses, such as the metadata
            // of every entity, are not rejected.
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            // In buffered transfer mode MaxBufferSize must equal MaxReceivedMessageSize, so the
            // two are set together.
            binding.MaxBufferSize = Int32.MaxValue;
            binding.SendTimeout = TimeSpan.FromMinutes(10);
            binding.CloseTimeout = TimeSpan.FromMinutes(10);
            binding.OpenTimeout = TimeSpan.FromMinutes(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
            service = new OrganizationServiceClient(binding, new EndpointAddress(organizationUri));
            service.ExecuteCompleted += service_ExecuteCompleted;
        }

        public static EntityContext GetEntityContext(Uri serverUri)
        {
            return new EntityContext(serverUri);
        }

        public void RetrieveAllEntityMetadata(RequestCompleted callback, EntityFilters filters, object state)
        {
            OrganizationRequest request = NewRequest("RetrieveAllEntities");
            request.Parameters.Add(new KeyValuePair<string, object>("EntityFilters", filters));
            request.Parameters.Add(new KeyValuePair<string, object>("RetrieveAsIfPublished", false));
            Execute(request, callback, state);
        }

        /// <summary>
        /// State comes before callback here, the reverse of RetrieveAllEntityMetadata's order.
        /// </summary>
        public void RetrieveMultiple(QueryExpression query, object state, RequestCompleted callback)
        {
            OrganizationRequest request = NewRequest("RetrieveMultiple");
            request.Parameters.Add(new KeyValuePair<string, object>("Query", query));
            Execute(request, callback, state);
        }

        public void RetrieveEntityMetadata(string logicalName, RequestCompleted callback)
        {
            OrganizationRequest request = NewRequest("RetrieveEntity");
            // Entity | Relationships is 1 | 8 = 9, so the entity comes with its relationship
            // lists; the empty MetadataId leaves LogicalName to pick the entity.
            request.Parameters.Add(new KeyValuePair<string, object>("EntityFilters", EntityFilters.Entity | EntityFilters.Relationships));
            request.Parameters.Add(new KeyValuePair<string, object>("LogicalName", logicalName));
            request.Parameters.Add(new KeyValuePair<string, object>("MetadataId", Guid.Empty));
            request.Parameters.Add(new KeyValuePair<string, object>("RetrieveAsIfPublished", false));
            // No state is passed, so the callback gets null as ObjectState.
            Execute(request, callback, null);
        }

        private static OrganizationRequest NewRequest(string requestName)
        {
            return new OrganizationRequest { RequestName = requestName, Parameters = new ParameterCollection() };
        }

        private void Execute(OrganizationRequest request, RequestCompleted callback, object state)
        {
            // The callback and state travel as a two-element array in the user state;
            // service_ExecuteCompleted relies on that layout.
            service.ExecuteAsync(request, new object[] { callback, state });
        }

        private void service_ExecuteCompleted(object sender, ExecuteCompletedEventArgs e)
        {
            // Index 0 is the callback, 1 the state. Errors are not checked here: the callback sees
            // e.Error, and reading Result on a failed call rethrows.
            object[] call = (object[])e.UserState;
            ((RequestCompleted)call[0])(e, call[1]);
        }
    }
}
