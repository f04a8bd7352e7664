using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// An address search shown as a tab of the recipient dialog. The host picks the provider by the
    /// configured id, calls Init with its configuration and listens to the search events.
    /// </summary>
    public interface IAddressSearchProvider
    {
        Guid Id { get; }

        string DisplayName { get; }

        Control SearchMask { get; }

        BitmapSource Icon { get; }

        int Order { get; }

        bool IsActive { get; }

        /// <summary>
        /// SIDs of the users and groups that see the provider; empty means everyone.
        /// </summary>
        List<string> VisibilityWhiteList { get; }

        /// <summary>
        /// May block; the host reads it off the UI thread.
        /// </summary>
        bool IsAvailable { get; }

        XmlDocument AddressLayout { get; }

        void Init(XElement configuration);

        event SeachResultHandler SearchResultEvent;

        event ErrorResultHandler ErrorResultEvent;

        event EventHandler BeginSearchEvent;

        event EventHandler EndSearchEvent;
    }
}
