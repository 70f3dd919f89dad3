/*
 * Turns the task-based WCF channel into event-based calls: each XxxAsync method starts the channel
 * call and hands the task to Complete, with a lambda that raises the matching Completed event.
 * Complete captures the caller's SynchronizationContext and posts the lambda there once the task
 * finishes, so handlers run on the thread that started the call, such as a UI thread. A failed
 * call raises its event with the fault as Error and a default result. CreateAsync and UpdateAsync
 * take no user state, so their events carry null.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace LANTEBEX.RibbonEditor.CRMService
{
    /// <summary>
    /// The operations of the CRM 2011 Organization service that this client calls.
    /// </summary>
    [ServiceContract(Name = "IOrganizationService", Namespace = XrmNamespaces.Services)]
    public interface IOrganizationService
    {
        /// <summary>
        /// WCF drops the Async suffix of task-returning operations, so these map to the service's
        /// Create, Update, Delete, RetrieveMultiple and Execute operations.
        /// </summary>
        [OperationContract]
        Task<Guid> CreateAsync(Entity entity);

        [OperationContract]
        Task UpdateAsync(Entity entity);

        [OperationContract]
        Task DeleteAsync(string entityName, Guid id);

        [OperationContract]
        Task<EntityCollection> RetrieveMultipleAsync(QueryExpression query);

        [OperationContract]
        Task<OrganizationResponse> ExecuteAsync(OrganizationRequest request);
    }

    /// <summary>
    /// Client of the Organization service with event-based asynchronous calls: each completion is
    /// raised on the SynchronizationContext of the caller that started the call.
    /// </summary>
    public class OrganizationServiceClient : ClientBase<IOrganizationService>
    {
        public OrganizationServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public event EventHandler<CreateCompletedEventArgs> CreateCompleted;
        public event EventHandler<AsyncCompletedEventArgs> UpdateCompleted;
        public event EventHandler<AsyncCompletedEventArgs> DeleteCompleted;
        public event EventHandler<RetrieveMultipleCompletedEventArgs> RetrieveMultipleCompleted;
        public event EventHandler<ExecuteCompletedEventArgs> ExecuteCompleted;

        public void CreateAsync(Entity entity)
        {
            Task<Guid> task = Channel.CreateAsync(entity);
            // task.Result is read only when error is null, so a faulted task never throws here; a
            // failed create reports Guid.Empty.
            Complete(task, null, error => CreateCompleted?.Invoke(this, new CreateCompletedEventArgs(error == null ? task.Result : Guid.Empty, error, null)));
        }

        public void UpdateAsync(Entity entity)
        {
            // Cancelled is always false, as in every event this client raises.
            Complete(Channel.UpdateAsync(entity), null, error => UpdateCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null)));
        }

        public void DeleteAsync(string entityName, Guid id)
        {
            DeleteAsync(entityName, id, null);
        }

        public void DeleteAsync(string entityName, Guid id, object userState)
        {
            Complete(Channel.DeleteAsync(entityName, id), userState, error => DeleteCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, userState)));
        }

        public void RetrieveMultipleAsync(QueryExpression query)
        {
            RetrieveMultipleAsync(query, null);
        }

        public void RetrieveMultipleAsync(QueryExpression query, object userState)
        {
            Task<EntityCollection> task = Channel.RetrieveMultipleAsync(query);
            Complete(task, userState, error => RetrieveMultipleCompleted?.Invoke(this, new RetrieveMultipleCompletedEventArgs(error == null ? task.Result : null, error, userState)));
        }

        public void ExecuteAsync(OrganizationRequest request)
        {
            ExecuteAsync(request, null);
        }

        public void ExecuteAsync(OrganizationRequest request, object userState)
        {
            Task<OrganizationResponse> task = Channel.ExecuteAsync(request);
            // The userState given here comes back in the event args, which is how EntityContext
            // routes each completion to its own callback.
            Complete(task, userState, error => ExecuteCompleted?.Invoke(this, new ExecuteCompletedEventArgs(error == null ? task.Result : null, error, userState)));
        }

        /// <summary>
        /// Posts the completion to the caller's SynchronizationContext, so that handlers attached
        /// right after the call still see it.
        /// </summary>
        private static void Complete(Task task, object userState, Action<Exception> raise)
        {
            // Must run on the calling thread: it captures SynchronizationContext.Current, or a
            // default context that posts to the thread pool when there is none.
            AsyncOperation operation = AsyncOperationManager.CreateOperation(userState);
            // The continuation runs on the thread pool and only posts. t.Exception is an
            // AggregateException whose InnerException is the actual fault; for a successful task
            // it is null, so raise gets null.
            task.ContinueWith(t => operation.PostOperationCompleted(state => raise(t.Exception?.InnerException), null), TaskScheduler.Default);
        }
    }

    /// <summary>
    /// Completion of a call with a result; reading Result rethrows the call's error.
    /// </summary>
    public class ResultCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private readonly T result;

        /// <summary>
        /// Cancelled is always passed as false.
        /// </summary>
        public ResultCompletedEventArgs(T result, Exception error, object userState)
            : base(error, false, userState)
        {
            this.result = result;
        }

        public T Result
        {
            get
            {
                // On a failed call this throws TargetInvocationException wrapping Error, so Result
                // is usable only when Error is null.
                RaiseExceptionIfNecessary();
                return result;
            }
        }
    }

    public class CreateCompletedEventArgs : ResultCompletedEventArgs<Guid>
    {
        /// <summary>
        /// Result is the Id of the new record, or Guid.Empty when the create failed.
        /// </summary>
        public CreateCompletedEventArgs(Guid result, Exception error, object userState) : base(result, error, userState) { }
    }

    public class RetrieveMultipleCompletedEventArgs : ResultCompletedEventArgs<EntityCollection>
    {
        public RetrieveMultipleCompletedEventArgs(EntityCollection result, Exception error, object userState) : base(result, error, userState) { }
    }

    public class ExecuteCompletedEventArgs : ResultCompletedEventArgs<OrganizationResponse>
    {
        public ExecuteCompletedEventArgs(OrganizationResponse result, Exception error, object userState) : base(result, error, userState) { }
    }
}
