// Stand-in for the WCF RIA Services client: the domain client that calls the service over HTTP.
namespace System.Windows.Ria.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.Threading.Tasks;

    public abstract class DomainClient
    {
        /// <summary>
        /// Where services are served, from the SERVICE_BASE_ADDRESS setting; relative service URIs resolve against it.
        /// </summary>
        internal static Uri BaseAddress
        {
            get
            {
                return new Uri(Environment.GetEnvironmentVariable("SERVICE_BASE_ADDRESS") ?? "http://localhost:5000/");
            }
        }

        public abstract Task<object> InvokeAsync(string operationName, IDictionary<string, object> parameters);
    }

    /// <summary>
    /// Operation X is a POST to {service URI}/X of the parameters of TContract's BeginX; the reply is read as EndX's return type.
    /// </summary>
    public sealed class WebDomainClient<TContract> : DomainClient
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly Uri _serviceUri;

        public WebDomainClient(Uri serviceUri)
        {
            this._serviceUri = serviceUri;
        }

        public override async Task<object> InvokeAsync(string operationName, IDictionary<string, object> parameters)
        {
            ParameterInfo[] contractParameters = typeof(TContract).GetMethod("Begin" + operationName).GetParameters()[..^2];
            MemoryStream body = new MemoryStream();
            new DataContractSerializer(typeof(object[]), contractParameters.Select(p => p.ParameterType)).WriteObject(body, contractParameters.Select(p => parameters[p.Name]).ToArray());
            Uri serviceUri = new Uri(DomainClient.BaseAddress, this._serviceUri);
            HttpResponseMessage response = await WebDomainClient<TContract>._httpClient.PostAsync(serviceUri.AbsoluteUri.TrimEnd('/') + "/" + operationName, new ByteArrayContent(body.ToArray())).ConfigureAwait(false);
            Stream reply = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                DomainServiceFault fault = (DomainServiceFault)new DataContractSerializer(typeof(DomainServiceFault)).ReadObject(reply);
                throw new FaultException<DomainServiceFault>(fault, fault.ErrorMessage);
            }
            response.EnsureSuccessStatusCode();
            Type returnType = typeof(TContract).GetMethod("End" + operationName).ReturnType;
            return returnType == typeof(void) ? null : new DataContractSerializer(returnType).ReadObject(reply);
        }
    }

    /// <summary>
    /// Only RootResults here; the WCF RIA Services QueryResult also carries included results and a
    /// total count.
    /// </summary>
    [DataContract]
    public sealed class QueryResult<T>
    {
        [DataMember]
        public IEnumerable<T> RootResults { get; set; }
    }

    /// <summary>
    /// Only the message here; the RIA Services fault also carries an error code and more.
    /// </summary>
    [DataContract]
    public sealed class DomainServiceFault
    {
        [DataMember]
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Empty here, unlike the RIA Services ChangeSetEntry, which describes one submitted entity
    /// change.
    /// </summary>
    public sealed class ChangeSetEntry
    {
    }
}
