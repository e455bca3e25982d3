/*
 * Unit tests of Customer without a service: a valid phone is stored and GetIdentity returns the
 * ID, a rejected phone throws its message and keeps the old value, an empty one throws the
 * required message, and a new WebContext becomes Current.
 */
namespace RadControlsSilverlightApplication1.Tests
{
    using System.ComponentModel.DataAnnotations;
    using RadControlsSilverlightApplication1.Web.DomainModels;
    using Xunit;

    public class CustomerTests
    {
        [Fact]
        public void AcceptedPhoneIsStoredAndIdentityIsTheId()
        {
            Customer customer = new Customer { CustomerID = "C1", PhoneNumber1 = "(555) 023 4567" };
            Assert.Equal("(555) 023 4567", customer.PhoneNumber1);
            Assert.Equal("C1", customer.GetIdentity());
        }

        [Fact]
        public void BadPhoneThrowsItsMessageAndTheOldValueStays()
        {
            Customer customer = new Customer { PhoneNumber2 = "5551234567" };
            ValidationException error = Assert.Throws<ValidationException>(() => customer.PhoneNumber2 = "0551234567");
            Assert.Equal("Invalid Phone Number 2...", error.Message);
            // The old value staying shows that validation runs before the new value is stored.
            Assert.Equal("5551234567", customer.PhoneNumber2);
        }

        [Fact]
        public void EmptyPhoneThrowsTheRequiredMessage()
        {
            Customer customer = new Customer();
            ValidationException error = Assert.Throws<ValidationException>(() => customer.PhoneNumber1 = "");
            Assert.Equal("Phone Number 1 is Required", error.Message);
        }

        [Fact]
        public void NewWebContextIsTheCurrentOne()
        {
            WebContext context = new WebContext();
            // The WebContextBase constructor assigns Current, so creating the context is enough.
            Assert.Same(context, WebContext.Current);
        }
    }
}
