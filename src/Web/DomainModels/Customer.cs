/*
 * A client-side RIA entity that holds a customer's string key and two required phone numbers, and
 * is serialized through DataContract. Each setter ignores a value equal to the current one.
 * Otherwise it validates the new value against the property's attributes before storing it, then
 * raises change notifications. The key setter raises RaisePropertyChanged, while the phone setters
 * call RaiseDataMemberChanging before the assignment and RaiseDataMemberChanged after it.
 * GetIdentity returns the key field.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
namespace RadControlsSilverlightApplication1.Web.DomainModels
{
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/RadControlsSilverlightApplication1.Web.DomainModels")]
    public sealed class Customer : global::System.Windows.Ria.Entity
    {
        #region Member Fields
            private string _customerID;
            /// <summary>
            /// This key is also what GetIdentity returns as the entity's identity.
            /// </summary>
            [Editable(false)]
            [Key]
            [DataMember()]
            public string CustomerID
            {
                get
                {
                    return _customerID;
                }
                set
                {
                    // Assigning the current value does nothing: no validation and no notification.
                    if (_customerID != value)
                    {
                        // Validation runs before the assignment, so a value rejected by throwing
                        // never reaches the field.
                        ValidateProperty("CustomerID", value);
                        _customerID = value;
                        RaisePropertyChanged("CustomerID");
                    }
                }
            }
            /// <summary>
            /// Accepts forms like "1-555-123-4567", "(555) 123 4567" or "5551234567"; the area code
            /// cannot start with 0 or 1, the three-digit group after it can.
            /// </summary>
            private string _phoneNumber1;
            [DataMember()]
            [Display(Name = "Phone Number 1:", Order = 0)]
			[RegularExpression(@"^[01]?[- .]?(\([2-9]\d{2}\)|[2-9]\d{2})[- .]?\d{3}[- .]?\d{4}$", ErrorMessage = "Invalid Phone Number 1...")]
			[Required(ErrorMessage = "Phone Number 1 is Required")]
            public string PhoneNumber1
            {
                get
                {
                    return _phoneNumber1;
                }
                set
                {
                    if (_phoneNumber1 != value)
                    {
                        ValidateProperty("PhoneNumber1", value);
                        // The Changing and Changed calls surround the assignment, so the field
                        // still holds the old value when Changing is raised.
                        RaiseDataMemberChanging("PhoneNumber1");
                        _phoneNumber1 = value;
                        RaiseDataMemberChanged("PhoneNumber1");
                    }
                }
            }
            private string _phoneNumber2;
			/// <summary>
			/// Same rules as PhoneNumber1; Order = 1 places it after PhoneNumber1 in generated
			/// forms.
			/// </summary>
			[Required(ErrorMessage = "Phone Number 2 is Required")]
			[Display(Name = "Phone Number 2:", Order = 1)]
            [DataMember()]
			[RegularExpression(@"^[01]?[- .]?(\([2-9]\d{2}\)|[2-9]\d{2})[- .]?\d{3}[- .]?\d{4}$", ErrorMessage = "Invalid Phone Number 2...")]
			public string PhoneNumber2
            {
                get
                {
                    return _phoneNumber2;
                }
                set
                {
                    if (_phoneNumber2 != value)
                    {
                        ValidateProperty("PhoneNumber2", value);
                        RaiseDataMemberChanging("PhoneNumber2");
                        _phoneNumber2 = value;
                        RaiseDataMemberChanged("PhoneNumber2");
                    }
                }
            }
            #endregion
        #region Customize Entity
            /// <summary>
            ///Implement to return the unique identity of this instance.            
            /// </summary>
            /// <returns>An object containing the unique identity of this instance.</returns>
            public override object GetIdentity()
            {
                // Returns the raw field, so the identity is null until CustomerID is set.
                return this._customerID;
            }
            #endregion
    }
}
