/*
 * Integration tests run CustomerDomainContext against a DomainServiceHost serving
 * CustomerDomainService over loopback HTTP. xUnit builds ServiceFixture once, before the test
 * instances, so the base address is set and the host is listening before any context calls it.
 * Completed turns each callback-style operation into an awaitable task with a timeout. Customers
 * added by one test stay in the service's static list for the others, so AddAndLoad adds under a
 * fresh GUID and selects only that id.
 */
namespace RadControlsSilverlightApplication1.Tests
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using System.Windows.Ria;
    using System.Windows.Ria.Services;
    using RadControlsSilverlightApplication1.Web.DomainModels;
    using RadControlsSilverlightApplication1.Web.DomainServices;
    using Xunit;

    /// <summary>
    /// Serves CustomerDomainService on a free loopback port, named by SERVICE_BASE_ADDRESS.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        private readonly DomainServiceHost _host;

        public ServiceFixture()
        {
            // Set before the host is built, because the host fixes its Address from BaseAddress in
            // its constructor; WebDomainClient reads the variable again on each call.
            Environment.SetEnvironmentVariable("SERVICE_BASE_ADDRESS", "http://localhost:" + ServiceFixture.FreePort() + "/");
            this._host = new DomainServiceHost(typeof(CustomerDomainService));
            this._host.Open();
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port; the port is read and then released for the host
            // to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            this._host.Dispose();
        }
    }

    public class CustomerDomainContextTests : IClassFixture<ServiceFixture>
    {
        private readonly CustomerDomainContext _context = new CustomerDomainContext();

        private static Task<T> Completed<T>(Action<Action<T>> start)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            start(done.SetResult);
            // If the callback never runs, the test fails with a TimeoutException after 10 seconds
            // instead of hanging.
            return done.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private async Task<Customer> AddAndLoad()
        {
            string id = Guid.NewGuid().ToString();
            InvokeOperation added = await Completed<InvokeOperation>(callback => this._context.AddCustomer(new Customer { CustomerID = id, PhoneNumber1 = "5551234567", PhoneNumber2 = "1-555-123-4567" }, callback, "add"));
            Assert.Equal("add", added.UserState);
            Assert.False(added.HasError);
            LoadOperation<Customer> loaded = await Completed<LoadOperation<Customer>>(callback => this._context.Load(this._context.GetCustomersQuery(), callback, "load"));
            Assert.Equal("load", loaded.UserState);
            Assert.False(loaded.HasError);
            return this._context.Customers.Single(c => c.CustomerID == id);
        }

        [Fact]
        public async Task AddedCustomerIsLoaded()
        {
            Customer customer = await this.AddAndLoad();
            Assert.Equal("1-555-123-4567", customer.PhoneNumber2);
        }

        [Fact]
        public async Task LoadingAgainKeepsOneInstancePerId()
        {
            Customer customer = await this.AddAndLoad();
            LoadOperation<Customer> again = await Completed<LoadOperation<Customer>>(callback => this._context.Load(this._context.GetCustomersQuery(), callback, null));
            // The second load deserializes fresh copies, but Attach returns the instance already
            // held under that id, so the same object comes back.
            Assert.Same(customer, again.Entities.Single(c => c.CustomerID == customer.CustomerID));
            Assert.Same(customer, this._context.Customers.Single(c => c.CustomerID == customer.CustomerID));
        }

        [Fact]
        public async Task LoadedCustomerCannotBeChanged()
        {
            Customer customer = await this.AddAndLoad();
            Assert.Throws<NotSupportedException>(() => customer.PhoneNumber1 = "5559876543");
            Assert.Equal("5551234567", customer.PhoneNumber1);
        }

        [Fact]
        public void CustomerWithAnEmptyPhoneIsRefused()
        {
            Customer customer = new Customer { CustomerID = "C1", PhoneNumber1 = "5551234567" };
            // PhoneNumber2 stays unset, and the refusal is expected as a synchronous throw from
            // AddCustomer itself, before any request.
            Assert.Throws<ValidationException>(() => this._context.AddCustomer(customer));
        }

        [Fact]
        public async Task NoServiceCompletesWithAnError()
        {
            // An absolute service URI makes the Uri(BaseAddress, ...) combination ignore the base,
            // so the request goes to a free port with no listener; the failed connection lands in
            // Error and the callback still runs.
            CustomerDomainContext context = new CustomerDomainContext(new Uri("http://localhost:" + ServiceFixture.FreePort() + "/Customers.svc"));
            LoadOperation<Customer> loaded = await Completed<LoadOperation<Customer>>(callback => context.Load(context.GetCustomersQuery(), callback, null));
            Assert.True(loaded.IsComplete);
            Assert.True(loaded.HasError);
        }
    }
}
