/*
 * Console client: with exactly three arguments it builds a customer from ID, phone 1 and phone 2
 * and adds it through the domain context, then loads the customer query and prints each held
 * customer tab-separated. Each operation's callback is a TaskCompletionSource's SetResult, and
 * reading Task.Result blocks until that operation completes, so the add ends before the load
 * starts.
 */
namespace RadControlsSilverlightApplication1.Client
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Threading.Tasks;
    using System.Windows.Ria;
    using RadControlsSilverlightApplication1.Web.DomainModels;
    using RadControlsSilverlightApplication1.Web.DomainServices;

    /// <summary>
    /// With the arguments ID, phone 1 and phone 2 adds that customer; then lists every customer.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            new WebContext();
            CustomerDomainContext context = new CustomerDomainContext();
            if (args.Length == 3)
            {
                // A ValidationException can come from the setters in the initializer or from
                // AddCustomer before anything is sent; either way nothing is added and the listing
                // still runs.
                try
                {
                    Customer customer = new Customer { CustomerID = args[0], PhoneNumber1 = args[1], PhoneNumber2 = args[2] };
                    TaskCompletionSource<InvokeOperation> added = new TaskCompletionSource<InvokeOperation>();
                    context.AddCustomer(customer, added.SetResult, null);
                    if (added.Task.Result.HasError)
                    {
                        Console.WriteLine(added.Task.Result.Error.Message);
                    }
                }
                catch (ValidationException error)
                {
                    Console.WriteLine(error.Message);
                }
            }
            TaskCompletionSource<LoadOperation<Customer>> loaded = new TaskCompletionSource<LoadOperation<Customer>>();
            context.Load(context.GetCustomersQuery(), loaded.SetResult, null);
            if (loaded.Task.Result.HasError)
            {
                Console.WriteLine(loaded.Task.Result.Error.Message);
            }
            foreach (Customer customer in context.Customers)
            {
                Console.WriteLine(customer.CustomerID + "\t" + customer.PhoneNumber1 + "\t" + customer.PhoneNumber2);
            }
        }
    }
}
