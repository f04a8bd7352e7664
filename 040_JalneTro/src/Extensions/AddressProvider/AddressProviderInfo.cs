/*
 * Carries an identifier and display name for one address provider, set through either the
 * parameterless or the two-argument constructor.
 */
using System;

namespace JalneTro.Extensions.AddressProvider
{
    public class AddressProviderInfo
    {
        public AddressProviderInfo()
        {
        }

        public AddressProviderInfo(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
