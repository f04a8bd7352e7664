/*
 * Parses an XML configuration string, reads its BaseUrl and OrganizationName values, and joins
 * them into the organization's OrganizationData.svc address.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace JalneTro.DynamicsCRM
{
    /// <summary>
    ///     Hilfsklasse, die die passenden OData Url für verschiedene Features von DynamicsCRM zusammenhaut.
    /// </summary>
    public static class ODataUriBuilder
    {
        public static string OrganizationService(string configuration)
        {
            XElement crmServerConfig = XElement.Parse(configuration);

            // The // path takes the first matching element at any depth, and a missing element
            // makes Value fail.
            string serverUrl = crmServerConfig.XPathSelectElement("//BaseUrl").Value;
            string organizationName = crmServerConfig.XPathSelectElement("//OrganizationName").Value;

            if (serverUrl.EndsWith("/"))
            {
                int lastSlash = serverUrl.LastIndexOf('/');
                serverUrl = lastSlash > -1 ? serverUrl.Substring(0, lastSlash) : serverUrl;
            }

            return $"{serverUrl}/{organizationName}/XRMServices/2011/OrganizationData.svc";
        }
    }
}
