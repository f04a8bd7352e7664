/*
 * Reports the outcome of an address search: the contacts found, a success flag and a message.
 * OnSuccess sets the message to "OK", and OnError leaves Contacts null, so callers check Success
 * before reading the contacts.
 */
using System.Collections.Generic;
using JalneTro.Shared.Contact;

namespace JalneTro.Extensions.AddressProvider
{
    public class AddressSearchResult
    {
        public IEnumerable<ContactItem> Contacts { get; set; }

        public bool Success { get; set; }

        public string ErrorMessage { get; set; }

        public AddressSearchResult()
        { }

        public AddressSearchResult(bool success, string errorMessage, IEnumerable<ContactItem> contacts)
        {
            Success = success;
            ErrorMessage = errorMessage;
            Contacts = contacts;
        }

        public static AddressSearchResult OnSuccess(IEnumerable<ContactItem> contacts)
        {
            return new AddressSearchResult(true, "OK", contacts);
        }

        public static AddressSearchResult OnError(string errorMessage)
        {
            return new AddressSearchResult(false, errorMessage, null);
        }
    }
}
