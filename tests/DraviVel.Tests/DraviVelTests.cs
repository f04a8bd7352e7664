using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Xml.Linq;
using DraviVelService;
using JalneTro;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Security.Cryptography;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace DraviVel.Tests
{
    public class DraviVelTests : IDisposable
    {
        private static readonly PinnedArray Key = new PinnedArray(Secure.GetStrongRandom(32));
        private readonly string url = ServiceUrl();
        private readonly AddressService service;

        static DraviVelTests()
        {
            // The installation's symmetric key, which the client and the service share.
            KeyContainer.UnprotectedKeyContainer("SymmetricEncryptionKey", (byte[])Key.Array.Clone());
            WpfPlaceholders.Register();
        }

        public DraviVelTests()
        {
            service = new AddressService(url, Key);
        }

        public void Dispose() => service.Dispose();

        private static string ServiceUrl() => $"http://127.0.0.1:{Loopback.FreePort()}/app/addressservice/api/v1/Address";

        /// <summary>The service locator over the MEF container, as the bootstrapper sets it.</summary>

        /// <summary>
        /// The provider as the recipient dialog gets it: composed from its assembly, picked by id and initialized with a
        /// configuration that wraps a provider of the service.
        /// </summary>
        private static IAddressSearchProvider Provider(string serviceUrl, Guid wrappedProviderId)
        {
            var container = new CompositionContainer(new AssemblyCatalog(typeof(DraviVel).Assembly));
            container.ComposeExportedValue<ICompositionService>(container);
            ServiceLocator.SetLocatorProvider(() => new MefLocator(container));
            var provider = container.GetExports<IAddressSearchProvider, IAddressSearchProviderMetadata>()
                .Single(p => p.Metadata.Id.Equals(DraviVel.ID, StringComparison.InvariantCultureIgnoreCase)).Value;
            provider.Init(XElement.Parse($@"<AddressProvider id='{DraviVel.ID}' active='true' ServiceUrl='{serviceUrl}'>
  <AddressProvider id='{wrappedProviderId}' />
</AddressProvider>"));
            return provider;
        }

        /// <summary>
        /// Under Mono only the paths without a search configuration run: the provider applies a configuration through
        /// Dispatcher.Invoke(Action), which Mono's WindowsBase lacks.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AProviderTheServiceLacksOrAnUnreachableServiceIsNotAvailable(bool unreachable)
        {
            var provider = unreachable ? Provider(ServiceUrl(), AddressService.Provider.Id) : Provider(url, Guid.NewGuid());
            var viewModel = (GenericSearchMaskViewModel)typeof(DraviVel).GetField("_viewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(provider);

            Assert.False(provider.IsAvailable);
            Assert.Equal(unreachable ? Resources.AddressProviderServiceNotAvailable : Resources.AddressProviderNotAvailable, viewModel.OverlayMessage);
            Assert.False(((ICommand)viewModel.SearchCommand).CanExecute(null));
        }
    }
}
