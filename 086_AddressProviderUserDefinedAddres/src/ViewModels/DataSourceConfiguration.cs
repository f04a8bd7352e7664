/*
 * Holds one saved data source setup: a source file path, whether its first row holds headers, and
 * a mapping of contact elements to columns. Instances are built from a list of default elements
 * and brought in line with that list after loading. They are deep-copied so that edits on a copy
 * leave the original's mapping elements untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Shared.Converter;

namespace AddressProvider.UserDefinedAddressProvider.ViewModels
{
    [Serializable]
    public class DataSourceConfiguration
    {
        public Guid Id { get; set; }

        public string DataSourceName { get; set; }

        public string SourceFileName { get; set; }

        public bool FirstRowAsHeaders { get; set; }

        public ContactMappingConfiguration Mapping { get; set; }

        /// <summary>
        /// Builds the blank entry with an empty Guid Id. Each default element is copied, so later
        /// Path edits do not reach the caller's list, and the copies are sorted by DisplayText.
        /// </summary>
        public static DataSourceConfiguration CreateEmptyConfiguration(List<ContactElement> defaultElements)
        {
            return new DataSourceConfiguration
            {
                Id = Guid.Empty,
                DataSourceName = Resource.NewDatasourceName,
                Mapping = new ContactMappingConfiguration
                {
                    ContactMapping = defaultElements.Select(CloneContactElement).OrderBy(y => y.DisplayText).ToList()
                }
            };
        }

        /// <summary>
        /// Brings the stored mapping in line with the current defaults. Entries whose Id no longer
        /// exists are removed. Matched entries take the default's display text and type flags but
        /// keep their own Path. Defaults with no stored entry are added as copies. Example: stored
        /// {A, B} with defaults {B, C} gives B with its stored Path plus C with the default's Path,
        /// sorted by DisplayText.
        /// </summary>
        public void UpdateContactMapping(List<ContactElement> defaultElements)
        {
            var oldElements = new List<ContactElement>();
            var foundElements = new List<ContactElement>();
            foreach(var contact in Mapping.ContactMapping)
            {
                var defaultElement = defaultElements.FirstOrDefault(x => x.Id == contact.Id);
                if (defaultElement == null)
                {
                    oldElements.Add(contact);
                }
                else
                {
                    foundElements.Add(defaultElement);
                    // from old version Mapping configurations
                    contact.DisplayText = defaultElement.DisplayText;
                    contact.IsExtendedField = defaultElement.IsExtendedField;
                    contact.IsText = defaultElement.IsText;
                }
            }
            // Removal waits until after the loop because changing the list while enumerating it
            // with foreach would throw.
            foreach (var contact in oldElements)
            {
                Mapping.ContactMapping.Remove(contact);
            }
            // Contains compares references, which matches here because foundElements holds the
            // very objects taken from defaultElements.
            defaultElements.ForEach(x => { if (!foundElements.Contains(x)) { Mapping.ContactMapping.Add(CloneContactElement(x)); } });
            Mapping.ContactMapping = Mapping.ContactMapping.OrderBy(x => x.DisplayText).ToList();
        }

        /// <summary>
        /// Copies each field and each mapping element into new objects. A clone of an unsaved
        /// configuration (empty Id) gets an empty name. When Mapping is null, the clone's Mapping
        /// also stays null.
        /// </summary>
        public DataSourceConfiguration Clone()
        {
            var clone = new DataSourceConfiguration
            {
                Id = this.Id,
                DataSourceName = this.Id == Guid.Empty ? "" : this.DataSourceName,
                FirstRowAsHeaders = this.FirstRowAsHeaders,
                SourceFileName = this.SourceFileName
            };
            if (Mapping != null)
            {
                clone.Mapping = new ContactMappingConfiguration
                {
                    ContactItemXPath = Mapping.ContactItemXPath,
                    ContactMapping = new List<ContactElement>()
                };
                clone.Mapping.ContactMapping.AddRange(Mapping.ContactMapping.Select(x => CloneContactElement(x)));
            }
            return clone;
        }

        private static ContactElement CloneContactElement(ContactElement original)
        {
            return new ContactElement
            {
                Id = original.Id,
                DisplayText = original.DisplayText,
                IsExtendedField = original.IsExtendedField,
                IsText = original.IsText,
                Path = original.Path
            };
        }
    }
}
