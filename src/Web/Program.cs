/*
 * Hosts CustomerDomainService over HTTP at the address DomainServiceHost derives from
 * SERVICE_BASE_ADDRESS, prints it, then sleeps forever because serving runs on background tasks.
 */
namespace RadControlsSilverlightApplication1.Web
{
    using System;
    using System.Threading;
    using System.Windows.Ria.Services;
    using RadControlsSilverlightApplication1.Web.DomainServices;

    public static class Program
    {
        public static void Main()
        {
            DomainServiceHost host = new DomainServiceHost(typeof(CustomerDomainService));
            host.Open();
            Console.WriteLine("Serving CustomerDomainService at " + host.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
