// Stand-in for the WCF RIA Services server hosting: serves a domain service class in the protocol of WebDomainClient.
namespace System.Windows.Ria.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;

    public sealed class DomainServiceHost : IDisposable
    {
        private readonly Type _serviceType;
        private readonly HttpListener _listener = new HttpListener();

        public DomainServiceHost(Type serviceType)
        {
            this._serviceType = serviceType;
            this.Address = new Uri(DomainClient.BaseAddress, serviceType.FullName.Replace('.', '-') + ".svc/");
            this._listener.Prefixes.Add(this.Address.AbsoluteUri);
        }

        public Uri Address { get; }

        public void Open()
        {
            this._listener.Start();
            _ = this.Serve();
        }

        public void Dispose()
        {
            this._listener.Close();
        }

        private async Task Serve()
        {
            while (this._listener.IsListening)
            {
                HttpListenerContext context = await this._listener.GetContextAsync().ConfigureAwait(false);
                _ = Task.Run(() => this.Answer(context));
            }
        }

        /// <summary>
        /// POST .../X calls public method X on a new service instance; an IEnumerable&lt;T&gt; result answers a QueryResult&lt;T&gt;.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            try
            {
                // Calls whatever public method the last URL segment names, with no check that it
                // is a query or invoke operation, unlike RIA Services, which serves only the
                // operations its domain service description exposes.
                MethodInfo method = this._serviceType.GetMethod(context.Request.Url.Segments.Last());
                object[] parameters = (object[])new DataContractSerializer(typeof(object[]), method.GetParameters().Select(p => p.ParameterType)).ReadObject(context.Request.InputStream);
                object result = method.Invoke(Activator.CreateInstance(this._serviceType), BindingFlags.DoNotWrapExceptions, null, parameters, null);
                Type returnType = method.ReturnType;
                if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    returnType = typeof(QueryResult<>).MakeGenericType(returnType.GetGenericArguments());
                    object queryResult = Activator.CreateInstance(returnType);
                    returnType.GetProperty("RootResults").SetValue(queryResult, result);
                    result = queryResult;
                }
                if (returnType != typeof(void))
                {
                    new DataContractSerializer(returnType).WriteObject(context.Response.OutputStream, result);
                }
            }
            catch (Exception error)
            {
                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                new DataContractSerializer(typeof(DomainServiceFault)).WriteObject(context.Response.OutputStream, new DomainServiceFault { ErrorMessage = error.Message });
            }
            context.Response.Close();
        }
    }
}
