/*
 * Serializes an Outlook contact to XML and writes such XML back, by reflecting over the getter and
 * setter methods of the _ContactItem interface. ToXml writes one element per readable property,
 * named after the getter without its "get_" prefix. It also writes a nested UserProperties element
 * for the contact's custom fields. FromXml rebuilds setter names as "set_" plus the element name,
 * so XML produced by ToXml feeds back into the matching setters. Values that cannot be read,
 * converted or set are written to Trace and skipped, so neither method stops at a bad property.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;

namespace AddressProvider.OutlookAddressProvider
{
    internal static class ContactItemExtension
    {
        /// <summary>
        /// Element name for custom fields; both methods use it, so FromXml finds the block ToXml
        /// wrote.
        /// </summary>
        private const string UserPropertiesLabel = "UserProperties";

        #region Public Methods

        /// <summary>
        /// Converts a contact item into a XDocument
        /// </summary>
        /// <param name="item">Address item</param>
        /// <returns>XDocument containing all properties with their value</returns>
        public static XDocument ToXml(this _ContactItem item)
        {
            var xDoc = new XDocument();
            var rooElem = new XElement("ContactItem");
            xDoc.Add(rooElem);

            var type = typeof(_ContactItem);
            // Keeps public get_ methods whose return type is a value type or a class;
            // interface-typed getters fail IsClass and are left out. Sorting by name gives a
            // stable element order.
            var itemMethodInfos = type.GetMethods().Where(t => t.IsPublic && (t.ReturnType.IsValueType || t.ReturnType.IsClass) && t.Name.StartsWith("get_")).OrderBy(t => t.Name).ToList();
            foreach (var prop in itemMethodInfos)
            {
                var name = prop.Name;
                if (name == "get_IsWithEventRecipients" || name == "get_MAPIOBJECT")
                {
                    continue;
                }
                // "get_Email" is nine characters, so Substring(10) skips the digit after it:
                // "get_Email1EntryID" gives "EntryID" and is skipped.
                if (name.StartsWith("get_Email") && name.Substring(10).StartsWith("EntryID"))
                {
                    continue;
                }
                
                try
                {
                    var val = prop.Invoke(item, new object[0]);

                    string valueStr = null;
                    if (val != null)
                    {
                        // DateTime values become "yyyy-MM-ddTHH:mm:ss", with no fraction or
                        // offset; other values use ToString.
                        valueStr = (val is DateTime date) ? date.ToString("yyyy-MM-dd") + "T" + date.ToString("HH:mm:ss") : val.ToString();
                    }

                    // Strips the four-character "get_" prefix, so "get_FirstName" becomes element
                    // FirstName; a null value gives an empty element.
                    var propEle = new XElement(name.Substring(4), valueStr);
                    
                    rooElem.Add(propEle);
                }
                catch (Exception ex)
                {
                    // A getter that throws is only traced, and its element is left out of the
                    // document.
                    Trace.WriteLine(string.Concat("ContactItemExtension.ToXml: ", ex.Message));
                }
            }
         
            var userProperties = new XElement(UserPropertiesLabel);
            rooElem.Add(userProperties);

            foreach (UserProperty prop in item.UserProperties)
            {
                try
                {
                    // The custom field's name becomes the XML element name; a name that is not a
                    // valid XML name throws XmlException, which is traced below.
                    var propEle = new XElement(prop.Name, prop.Value.ToString());
                    userProperties.Add(propEle);
                }
                catch (XmlException)
                {
                    Trace.TraceInformation("ContactItem: Invalid UserProperty '{0}'", prop.Name);
                }
            }

            return xDoc;
        }

        /// <summary>
        /// Sets all properties on the given contact item using the values from the provided xml document
        /// </summary>
        /// <param name="item">Outlook contact item to write xml data into</param>
        /// <param name="xDoc">XDocument containing property name and value pairs for a contact item</param>
        public static void FromXml(this _ContactItem item, XDocument xDoc)
        {
            if (xDoc.Root != null)
            {
                var type = typeof(_ContactItem);
                // Maps setter method names to their MethodInfo for lookup by element name.
                var propsDic = type.GetMethods().Where(t => t.IsPublic && (t.ReturnType.IsValueType || t.ReturnType.IsClass) && t.Name.StartsWith("set_")).ToDictionary(t => t.Name, t => t);

                foreach (var element in xDoc.Root.Elements())
                {
                    var name = "set_" + element.Name;

                    // Elements with no matching setter are ignored in this loop.
                    if (propsDic.ContainsKey(name))
                    {
                        try
                        {
                            // The setter's single parameter type decides how the element text is
                            // converted.
                            var paramType = propsDic[name].GetParameters().First().ParameterType;

                            object value;
                            try
                            {
                                // Enums are parsed from the text; other types go through
                                // Convert.ChangeType, so "True" becomes a bool for a bool setter.
                                value = paramType.IsEnum ? Enum.Parse(paramType, element.Value) : Convert.ChangeType(element.Value, paramType);
                            }
                            catch (Exception ex)
                            {
                                // Fallback: text that failed conversion but parses as an integer
                                // is passed as a boxed int.
                                if (int.TryParse(element.Value, out var intVal))
                                {
                                    value = intVal;
                                }
                                else
                                {
                                    Trace.WriteLine("ContactItemExtension:FromXml::" + ex.Message);
                                    // Skips the Invoke below when no usable value could be built.
                                    continue;
                                }
                            }

                            propsDic[name].Invoke(item, new[] { value });
                        }
                        catch (Exception ex)
                        {
                            // Setter failures are traced and the loop moves on to the next
                            // element.
                            Trace.WriteLine("ContactItemExtension:FromXml::" + ex.Message);
                        }
                    }
                }
                
                // user properties
                var userProperties = xDoc.Root.Elements().FirstOrDefault(x => x.Name == UserPropertiesLabel);
                if(userProperties != null)
                {
                    var customProperties = item.UserProperties;
                    foreach (var element in userProperties.Elements())
                    {
                        // Reuses an existing custom field of that name, or adds a text-typed one;
                        // every value is written back as its string.
                        var prop = customProperties.Find(element.Name.LocalName, true) ?? customProperties.Add(element.Name.LocalName, OlUserPropertyType.olText);
                        prop.Value = element.Value;
                    }
                }
            }
        }

        #endregion
    }
}
