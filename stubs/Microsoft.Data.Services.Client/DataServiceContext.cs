// Stand-in for the WCF Data Services 5 client (Microsoft.Data.Services.Client): the members a generated service
// context and its callers use (NAV.cs and the Dynamics NAV address provider). A query is sent as an HTTP GET of
// the entity set with its query options and the context's credentials; the Atom feed that answers is read into
// the entity types, resolved from each entry's type name through ResolveType.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.Data.Edm;

namespace System.Data.Services.Common
{
    public enum DataServiceProtocolVersion
    {
        V1,
        V2,
        V3
    }
}

namespace System.Data.Services.Client
{
    using System.Data.Services.Common;

    public class DataServiceClientFormat
    {
        public Func<IEdmModel> LoadServiceModel { get; set; }
    }

    public class DataServiceContext
    {
        public DataServiceContext(Uri serviceRoot, DataServiceProtocolVersion maxProtocolVersion)
        {
            BaseUri = serviceRoot;
        }

        public Uri BaseUri { get; }

        public ICredentials Credentials { get; set; }

        public Func<Type, string> ResolveName { get; set; }

        public Func<string, Type> ResolveType { get; set; }

        public DataServiceClientFormat Format { get; } = new DataServiceClientFormat();

        public DataServiceQuery<T> CreateQuery<T>(string entitySetName)
        {
            return new DataServiceQuery<T>(this, entitySetName, new KeyValuePair<string, string>[0]);
        }

        public void AddObject(string entitySetName, object entity)
        {
            throw new NotSupportedException("The stand-in only reads.");
        }

        /// <summary>The type named as the server's namespace and name, looked up in the context's assembly under the client namespace.</summary>
        protected internal Type DefaultResolveType(string typeName, string fullNamespace, string languageDependentNamespace)
        {
            return typeName != null && typeName.StartsWith(fullNamespace, StringComparison.Ordinal)
                ? GetType().Assembly.GetType(languageDependentNamespace + typeName.Substring(fullNamespace.Length), false)
                : null;
        }
    }

    public class DataServiceQuery<TElement>
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Metadata = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        private readonly DataServiceContext context;
        private readonly string entitySetName;
        private readonly KeyValuePair<string, string>[] options;

        internal DataServiceQuery(DataServiceContext context, string entitySetName, KeyValuePair<string, string>[] options)
        {
            this.context = context;
            this.entitySetName = entitySetName;
            this.options = options;
        }

        private Uri RequestUri => new Uri(context.BaseUri.AbsoluteUri.TrimEnd('/') + "/" + entitySetName
            + (options.Length == 0 ? "" : "?" + string.Join("&", options.Select(o => Uri.EscapeDataString(o.Key) + "=" + Uri.EscapeDataString(o.Value)))));

        public DataServiceQuery<TElement> AddQueryOption(string name, object value)
        {
            return new DataServiceQuery<TElement>(context, entitySetName, options.Concat(new[] { new KeyValuePair<string, string>(name, Convert.ToString(value, CultureInfo.InvariantCulture)) }).ToArray());
        }

        public IEnumerable<TElement> Execute()
        {
            var request = (HttpWebRequest)WebRequest.Create(RequestUri);
            request.Credentials = context.Credentials;
            request.Accept = "application/atom+xml,application/xml";
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                return XDocument.Load(stream).Root.Elements(Atom + "entry").Select(Materialize).ToList();
            }
        }

        private TElement Materialize(XElement entry)
        {
            var typeName = (string)entry.Elements(Atom + "category").Select(c => c.Attribute("term")).FirstOrDefault();
            var type = context.ResolveType?.Invoke(typeName) ?? typeof(TElement);
            var entity = Activator.CreateInstance(type);
            foreach (var value in entry.Descendants(Metadata + "properties").Elements())
            {
                var property = type.GetProperty(value.Name.LocalName);
                if (property != null)
                {
                    property.SetValue(entity, (bool?)value.Attribute(Metadata + "null") == true
                        ? null
                        : Convert.ChangeType(value.Value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType, CultureInfo.InvariantCulture));
                }
            }

            return (TElement)entity;
        }
    }
}
