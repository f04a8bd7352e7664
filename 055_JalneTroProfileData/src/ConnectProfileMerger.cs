/*
 * Copies values from keyed XML argument elements onto the matching profile fields in place. Text
 * fields take the element's text, and image fields get it decoded from Base64 into their blob.
 * Without a signer number only keys prefixed "Profile." apply; with one, only keys prefixed
 * "Signer_N." for that exact number apply, and "Profile." keys are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using JalneTro.Core.Repository;
using JalneTro.Shared.Enum;

namespace JalneTro.ProfileData
{
    /// <summary>
    /// class for merging parameter from PerformAutomatic method with the Profile data
    /// </summary>
    public static class ConnectProfileMerger
    {
        /// <summary>
        /// method for merging the values from the parameter (incoming args) with the field list from the profile
        /// </summary>
        /// <param name="fieldContainers">The flat list of all fields from the document profile.</param>
        /// <param name="valueElements">incoming arguments</param>
        /// <param name="possibleSignerNumber">Optional, a signer number, for Signer_1 that would be 1</param>
        /// <returns>returns a list of merged field containers</returns>
        public static List<FieldContainer> MergeFieldsWithIncommingArgs(List<FieldContainer> fieldContainers, List<XElement> valueElements, int? possibleSignerNumber = null)
        {
            // A null value list returns the fields as given before the field list is checked, so
            // null fields with null values return null instead of throwing.
            if (valueElements == null)
            {
                return fieldContainers;
            }

            if (fieldContainers == null)
            {
                throw new ArgumentNullException(nameof(fieldContainers), "Fields are null.");
            }

            foreach (XElement valueElement in valueElements)
            {
                // Every element must carry a "key" attribute, or reading its value throws.
                string key = valueElement.Attribute("key").Value;

                if (!possibleSignerNumber.HasValue)
                {
                    if (key.StartsWith("Profile."))
                    {
                        // For example, "Profile.Name" gives the field id "Name"; every field with
                        // that id is updated, not just the first.
                        string fieldId = key.Substring("Profile.".Length, key.Length - "Profile.".Length);
                        foreach (FieldContainer fieldContainer in fieldContainers.Where(x => x.Field.FieldId == fieldId).ToList())
                        {
                            // Fields of any other type keep their current values.
                            if (fieldContainer.Field.FieldType == FieldTypeEnum.Text)
                            {
                                fieldContainer.Field.Text = valueElement.Value;
                            }
                            else if (fieldContainer.Field.FieldType == FieldTypeEnum.Image)
                            {
                                // Text that isn't valid Base64 throws here, leaving values applied
                                // by earlier elements in place.
                                Byte[] bytes = Convert.FromBase64String(valueElement.Value);
                                fieldContainer.Blob.SetImage(bytes);
                            }
                        }
                    }
                }
                else
                {
                    // Takes the first run of digits anywhere in the key, e.g. "Signer_12.Email"
                    // gives "12"; keys without digits are skipped.
                    string signerNumber = Regex.Match(key, @"\d+").Value;

                    if (!string.IsNullOrWhiteSpace(signerNumber))
                    {
                        int signerNumberAsInt = int.Parse(signerNumber);

                        // The prefix check is also needed: "Profile.Field1" has the digits "1" but
                        // is rejected when signer 1 is requested.
                        if (possibleSignerNumber == signerNumberAsInt && key.StartsWith(string.Format("Signer_{0}.", signerNumber)))
                        {
                            // Strips the "Signer_N." prefix, so "Signer_2.Email" gives the field
                            // id "Email".
                            string fieldId = key.Substring(string.Format("Signer_{0}.", signerNumber).Length, key.Length - string.Format("Signer_{0}.", signerNumber).Length);
                            foreach (FieldContainer fieldContainer in fieldContainers.Where(x => x.Field.FieldId == fieldId).ToList())
                            {
                                if (fieldContainer.Field.FieldType == FieldTypeEnum.Text)
                                {
                                    fieldContainer.Field.Text = valueElement.Value;
                                }
                                else if (fieldContainer.Field.FieldType == FieldTypeEnum.Image)
                                {
                                    Byte[] bytes = Convert.FromBase64String(valueElement.Value);
                                    fieldContainer.Blob.SetImage(bytes);
                                }
                            }
                        }
                    }
                }
            }

            // The same list instance is returned, so the caller's list already holds the merged
            // values.
            return fieldContainers;
        }
    }
}
