// Stand-in for the WCF RIA Services client: the domain context, its operations and the web context.
namespace System.Windows.Ria
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Ria.Services;

    public abstract class DomainContext
    {
        private readonly DomainClient _domainClient;
        private readonly Lazy<EntityContainer> _entityContainer;

        protected DomainContext(DomainClient domainClient)
        {
            this._domainClient = domainClient;
            this._entityContainer = new Lazy<EntityContainer>(this.CreateEntityContainer);
        }

        protected EntityContainer EntityContainer
        {
            get
            {
                return this._entityContainer.Value;
            }
        }

        protected abstract EntityContainer CreateEntityContainer();

        /// <summary>
        /// Validates every parameter object with all its properties; throws <see cref="ValidationException"/>.
        /// </summary>
        protected void ValidateMethod(string methodName, IDictionary<string, object> parameters)
        {
            foreach (object value in parameters?.Values ?? Enumerable.Empty<object>())
            {
                if (value != null)
                {
                    Validator.ValidateObject(value, new ValidationContext(value), true);
                }
            }
        }

        /// <summary>
        /// hasSideEffects and isComposable are ignored here; RIA Services keeps them on the query,
        /// and a query with side effects is sent as a POST.
        /// </summary>
        protected EntityQuery<TEntity> CreateQuery<TEntity>(string queryName, IDictionary<string, object> parameters, bool hasSideEffects, bool isComposable) where TEntity : Entity
        {
            return new EntityQuery<TEntity>(queryName, parameters);
        }

        public LoadOperation<TEntity> Load<TEntity>(EntityQuery<TEntity> query, Action<LoadOperation<TEntity>> callback, object userState) where TEntity : Entity
        {
            LoadOperation<TEntity> operation = new LoadOperation<TEntity>(userState);
            _ = this.Complete(operation, query.QueryName, query.Parameters, result =>
            {
                EntitySet<TEntity> entitySet = this.EntityContainer.GetEntitySet<TEntity>();
                operation.Entities = ((QueryResult<TEntity>)result).RootResults.Select(entitySet.Attach).ToList();
            }, () => callback?.Invoke(operation));
            return operation;
        }

        /// <summary>
        /// returnType is ignored and the reply is dropped, so the operation has no Value, unlike
        /// the RIA Services InvokeOperation.
        /// </summary>
        protected InvokeOperation InvokeOperation(string operationName, Type returnType, IDictionary<string, object> parameters, bool hasSideEffects, Action<InvokeOperation> callback, object userState)
        {
            InvokeOperation operation = new InvokeOperation(userState);
            _ = this.Complete(operation, operationName, parameters, result => { }, () => callback?.Invoke(operation));
            return operation;
        }

        /// <summary>
        /// A failure is only stored in Error and never thrown here, while RIA Services throws an
        /// operation error that no callback marks as handled.
        /// </summary>
        private async Task Complete(OperationBase operation, string operationName, IDictionary<string, object> parameters, Action<object> load, Action callback)
        {
            try
            {
                load(await this._domainClient.InvokeAsync(operationName, parameters).ConfigureAwait(false));
            }
            catch (Exception error)
            {
                operation.Error = error;
            }
            operation.IsComplete = true;
            callback();
        }
    }

    public sealed class EntityQuery<TEntity> where TEntity : Entity
    {
        internal EntityQuery(string queryName, IDictionary<string, object> parameters)
        {
            this.QueryName = queryName;
            this.Parameters = parameters;
        }

        public string QueryName { get; }

        public IDictionary<string, object> Parameters { get; }
    }

    public abstract class OperationBase
    {
        protected OperationBase(object userState)
        {
            this.UserState = userState;
        }

        public object UserState { get; }

        public Exception Error { get; internal set; }

        public bool HasError
        {
            get
            {
                return this.Error != null;
            }
        }

        public bool IsComplete { get; internal set; }
    }

    public sealed class LoadOperation<TEntity> : OperationBase where TEntity : Entity
    {
        internal LoadOperation(object userState) : base(userState)
        {
        }

        public IEnumerable<TEntity> Entities { get; internal set; }
    }

    public sealed class InvokeOperation : OperationBase
    {
        internal InvokeOperation(object userState) : base(userState)
        {
        }
    }

    public abstract class WebContextBase
    {
        protected WebContextBase()
        {
            WebContextBase.Current = this;
        }

        public static WebContextBase Current { get; private set; }
    }
}
