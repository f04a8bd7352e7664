using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Scripting.Mapping;

namespace JalneTro.Core.AddressProviders
{
    /// <summary>
    /// Base of the address search providers: reads the settings all of them share and offers the
    /// helpers that read their own. The configuration is the provider's element, with the
    /// attributes id, active and order and the settings as child elements.
    /// </summary>
    public abstract class BaseAddressSearchProvider
    {
        private const int DefaultTimeout = 10000;
        private const int DefaultMaxResults = 100;

        // Kept as object, so the class loads where WPF's PresentationCore is missing (Mono).
        private object icon;

        public AddressSearchProviderProperties Properties { get; private set; } = new AddressSearchProviderProperties();

        public int Order { get; private set; }

        public bool IsActive { get; private set; }

        public List<string> VisibilityWhiteList { get; private set; } = new List<string>();

        /// <summary>
        /// The icon of the configuration; null when it has none, so the provider can set its own.
        /// </summary>
        public BitmapSource Icon
        {
            get { return (BitmapSource)icon; }
            protected set { icon = value; }
        }

        public virtual bool IsAvailable { get; protected set; } = true;

        /// <summary>
        /// Reads the shared settings: timeout (ms), maximum results, debug flag, details column
        /// mapping, contact mapping, search parameters, proxy user, icon (Base64) and whitelist.
        /// </summary>
        public virtual void Init(XElement configuration)
        {
            Order = GetAttributeValue(configuration, "order", 0);
            IsActive = GetAttributeValue(configuration, "active", false);
            VisibilityWhiteList = GetConfigurationValues(configuration, "VisibilityWhiteList/Sid");
            Properties = new AddressSearchProviderProperties
            {
                Uri = GetConfigurationValue<string>(configuration, "Uri", null),
                Timeout = GetConfigurationValue(configuration, "Timeout", DefaultTimeout),
                MaxResults = GetConfigurationValue(configuration, "MaxResults", DefaultMaxResults),
                Debug = GetConfigurationValue(configuration, "Debug", false),
                DetailsColumnMapping = GetConfigurationValue<string>(configuration, "DetailsColumnMapping", null),
                Mapping = configuration.GetMapping(),
                SearchParameters = configuration.GetSearchParameter().ToList(),
                ProxyUserName = GetConfigurationValue(configuration, "ProxyUserName", string.Empty),
                ProxyPassword = GetConfigurationValue(configuration, "ProxyPassword", string.Empty),
                ProxyDomain = GetConfigurationValue(configuration, "ProxyDomain", string.Empty)
            };

            var iconData = GetConfigurationValue(configuration, "Icon", string.Empty);
            if (!string.IsNullOrWhiteSpace(iconData))
            {
                SetIcon(iconData);
            }
        }

        private void SetIcon(string base64)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(Convert.FromBase64String(base64));
            image.EndInit();
            // Frozen, so that the host can read it on other threads.
            image.Freeze();
            Icon = image;
        }

        #region Configuration helpers

        /// <summary>
        /// The element's value converted to <typeparamref name="T"/>; the default when the element
        /// is missing or its value does not convert.
        /// </summary>
        protected static T GetConfigurationValue<T>(XElement configuration, string elementName, T defaultValue)
        {
            return configuration.GetConfigElementValue(elementName, defaultValue);
        }

        /// <summary>
        /// The element's value, or null when it is missing.
        /// </summary>
        protected static string GetConfigurationValue(XElement configuration, string elementName)
        {
            return (string)configuration.Element(elementName);
        }

        /// <summary>
        /// The values of all elements the path selects, e.g. every ApiKey.
        /// </summary>
        protected static List<string> GetConfigurationValues(XElement configuration, string path)
        {
            return configuration.XPathSelectElements(path).Select(x => x.Value).ToList();
        }

        protected static XElement GetConfigurationXElement(XElement configuration, string elementName)
        {
            return configuration.Element(elementName);
        }

        /// <summary>
        /// The attribute's value converted to <typeparamref name="T"/>; the default when it is
        /// missing or does not convert.
        /// </summary>
        protected static T GetAttributeValue<T>(XElement configuration, string attributeName, T defaultValue = default(T))
        {
            return configuration.GetConfigAttributeValue(attributeName, defaultValue);
        }

        /// <summary>
        /// An embedded resource of the provider's assembly as text; null when there is none.
        /// </summary>
        protected string GetConfigurationFromResource(string embeddedConfigurationResource, bool encodeLineBreak = false)
        {
            using (var stream = GetType().Assembly.GetManifestResourceStream(embeddedConfigurationResource))
            {
                if (stream == null)
                {
                    return null;
                }

                using (var reader = new StreamReader(stream))
                {
                    var configuration = reader.ReadToEnd();
                    // Like the default configurations of the document functions, which pass the server.
                    return encodeLineBreak ? configuration.Replace("&#x0A;", "&amp;#x0A;") : configuration;
                }
            }
        }

        #endregion

        /// <summary>
        /// Logs the message only when the configuration turns on Debug. Without arguments the
        /// message is taken as it is, braces included.
        /// </summary>
        protected void Debug(ILoggerFacade logger, string format, params object[] args)
        {
            if (!Properties.Debug)
            {
                return;
            }

            logger.Log(args == null || args.Length == 0 ? format : string.Format(format, args), Category.Info, Priority.Low);
        }
    }
}
