/*
 * Hides an Abacus address session behind ping, login, logout and a Find that pages through results
 * using a bookmark passed by ref.
 */
namespace AddressProvider.AbacusAddressProvider.AbacusService
{
    using System.Collections.Generic;
    using Models;
    using JalneTro.Shared.Contact;

    public interface IAddressWrapper
    {
        bool Ping();
        bool Login(string user, string password, int mandant);
        bool Logout();
        IEnumerable<ContactItem> Find(IEnumerable<SearchParamModel> searchParams, int index, ref string bookMark);
    }
}
