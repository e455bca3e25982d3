namespace RadControlsSilverlightApplication1.Web.DomainServices
{
    using System.Collections.Generic;
    using RadControlsSilverlightApplication1.Web.DomainModels;

    /// <summary>
    /// Keeps the customers in memory for the life of the server, shared by every instance.
    /// </summary>
    public class CustomerDomainService
    {
        private static readonly List<Customer> _customers = new List<Customer>();

        public IEnumerable<Customer> GetCustomers()
        {
            lock (CustomerDomainService._customers)
            {
                return CustomerDomainService._customers.ToArray();
            }
        }

        public void AddCustomer(Customer customer)
        {
            lock (CustomerDomainService._customers)
            {
                CustomerDomainService._customers.Add(customer);
            }
        }
    }
}
