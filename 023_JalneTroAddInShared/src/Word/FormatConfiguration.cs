/*
 * Answers formatting questions from an XML configuration in which Group elements, selected by
 * their name attribute, hold Definition elements selected by their type attribute. Each getter
 * finds matching definitions through GetGroups and GetDefinitions and reads one attribute from the
 * first match. When that attribute is missing or unparsable, the getter returns null, false, 0, -1
 * or a fallback value. Custom style categories are projected into CategoryCustomStyleConfig and
 * CustomStyleConfig objects, with titles chosen per locale id. Every member except HotkeysEnabled
 * dereferences the configuration, so it must not be null.
 */
using JalneTro.Shared.Enum;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace JalneTro.AddIn.Shared.Word
{
    public class CustomStyleConfig
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Style { get; set; }
    }

    public class CategoryCustomStyleConfig
    {
        public string Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// This is built lazily from the category's Definition descendants, so each enumeration
        /// queries the XML again.
        /// </summary>
        public IEnumerable<CustomStyleConfig> CustomStyleConfig { get; set; }
    }

    public class FormatConfiguration
    {
        private readonly XElement config;

        public FormatConfiguration(XElement configuration)
        {
            this.config = configuration;
        }

        public string GetHeadingStyle(int level)
        {
            // The level is compared as invariant text, so level 1 matches level="1" but not
            // level="01".
            var strlevel = level.ToString(CultureInfo.InvariantCulture);
            return GetDefinitions("Headings", "Heading").Where(x => (string)x.Attribute("level") == strlevel).Select(x => (string)x.Attribute("style")).FirstOrDefault();
        }

        public bool IsHeadingDisabled(int level)
        {
            bool isDisabled = false;

            var strlevel = level.ToString(CultureInfo.InvariantCulture);
            var strisDisabled = GetDefinitions("Headings", "Heading").Where(x => (string)x.Attribute("level") == strlevel).Select(x => (string)x.Attribute("disabled")).FirstOrDefault();

            // A missing, blank or unparsable disabled value leaves isDisabled false; bool.TryParse
            // accepts "true" in any letter case.
            if (!string.IsNullOrWhiteSpace(strisDisabled))
            {
                bool.TryParse(strisDisabled, out isDisabled);
            }

            return isDisabled;
        }

        public IEnumerable<string> GetNumberingStyles()
        {
            // Definitions without a type attribute contribute null entries here.
            return GetGroups("NumberingStyles").Descendants("Definition").Select(x => (string)x.Attribute("type"));
        }

        public string GetListStyle(ListStyleType listStyleType)
        {
            string typename = StringEnum.GetStringValue(listStyleType);
            return GetDefinitions("NumberingStyles", typename).Select(x => (string)x.Attribute("style")).FirstOrDefault();
        }

        public bool NumberingBehaviorsExists(NumberingBehaviors numberingBehaviors)
        {
            string typename = StringEnum.GetStringValue(numberingBehaviors);
            return GetDefinitions("NumberingBehaviors", typename).Any();
        }

        public IEnumerable<NumberingBehaviors> GetNumberingBehaviors()
        {
            // Definitions without a type are skipped before parsing, and the parse ignores case.
            return GetGroups("NumberingBehaviors").Descendants("Definition").Where(x => (string)x.Attribute("type") != null).Select(x => (NumberingBehaviors)StringEnum.Parse(typeof(NumberingBehaviors), (string)x.Attribute("type"), true));
        }

        public string GetNumberingBehaviorStyle(NumberingBehaviors numberingBehaviors)
        {
            string typename = StringEnum.GetStringValue(numberingBehaviors);
            return GetDefinitions("NumberingBehaviors", typename).Select(x => (string)x.Attribute("style")).FirstOrDefault();
        }

        public int GetIndentLevel(int position)
        {
            int level;

            // Position is 1-based: with indents at levels 1, 2 and 3, position 2 skips one
            // definition and yields 2. Attributes flattens the remaining definitions, so a
            // definition without level takes the next one's value. A position past the end or a
            // non-integer level gives -1.
            if (!int.TryParse((string)GetDefinitions("Indents", "Indent").Skip(position - 1).Attributes("level").FirstOrDefault(), out level))
            {
                return -1;
            }

            return level;
        }

        public IEnumerable<int> GetIndentLevels()
        {
            return GetDefinitions("Indents", "Indent").Select(x =>
            {
                int level;
                // A missing or non-integer level counts as 1, so the sequence keeps one entry for
                // each Indent definition.
                return int.TryParse((string)x.Attribute("level"), out level) ? level : 1;
            });
        }

        public int GetMaxListLevels()
        {
            int maxListLevel;

            // maxListLevels is read from the first Indents group that has it; an absent or
            // non-integer value yields 0.
            if (!int.TryParse((string)GetGroups("Indents").Attributes("maxListLevels").FirstOrDefault(), out maxListLevel))
            {
                return 0;
            }

            return maxListLevel;
        }

        public bool HasListLevels()
        {
            // Only presence is checked, so maxListLevels="abc" makes this true while
            // GetMaxListLevels returns 0.
            return !string.IsNullOrEmpty((string)GetGroups("Indents").Attributes("maxListLevels").FirstOrDefault());
        }

        public bool IsIndentDisabled()
        {
            bool isDisabled = false;

            var indentDisabled = (string)GetGroups("Indents").Attributes("disabled").FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(indentDisabled))
            {
                bool.TryParse(indentDisabled, out isDisabled);
            }

            return isDisabled;
        }

        public string GetStandardStyle()
        {
            return GetStyle("Styles", "Standard");
        }

        public bool IsStandardDisabled()
        {
            return IsStyleDisabled("Standard");
        }

        public string GetBoldStyle()
        {
            return GetStyle("Styles", "Bold");
        }

        public bool IsBoldDisabled()
        {
            return IsStyleDisabled("Bold");
        }

        public string GetItalicStyle()
        {
            return GetStyle("Styles", "Italic");
        }

        public bool IsItalicDisabled()
        {
            return IsStyleDisabled("Italic");
        }

        public string GetUnderlineStyle()
        {
            return GetStyle("Styles", "Underline");
        }

        public bool IsUnderlineDisabled()
        {
            return IsStyleDisabled("Underline");
        }

        public IEnumerable<CategoryCustomStyleConfig> GetCustomStyles(int lcid)
        {
            string strlcid = lcid.ToString(CultureInfo.InvariantCulture);
            // Category elements are found at any depth below the CustomStyles group, and the whole
            // result is lazy, so the XML is read again on each enumeration.
            return GetGroups("CustomStyles").Descendants("Category")
                .Select(categoryDescendants =>
                {
                    // Category titles fall back to the category id, and definition titles fall
                    // back to the type attribute, when no usable Label is found.
                    var categoryLabels = categoryDescendants.Elements("Label");

                    return new CategoryCustomStyleConfig
                    {
                        Id = (string)categoryDescendants.Attribute("id"),
                        Title = GetTitleFromLabelElements(categoryLabels, strlcid, (string)categoryDescendants.Attribute("id")),
                        CustomStyleConfig = categoryDescendants.Descendants("Definition")
                            .Select(definitionDescendants =>
                            {
                                var definitionLabels = definitionDescendants.Elements("Label");

                                return new CustomStyleConfig
                                {
                                    Id = (string)definitionDescendants.Attribute("type"),
                                    Style = (string)definitionDescendants.Attribute("style"),
                                    Title = GetTitleFromLabelElements(definitionLabels, strlcid, (string)definitionDescendants.Attribute("type"))
                                };
                            })
                    };
                });
        }

        public bool HotkeysEnabled()
        {
            if (config != null)
            {
                // Any EnableHotkeys element anywhere counts if it is empty, holds only whitespace
                // or reads true in any letter case; a value with surrounding spaces such as " true
                // " does not match.
                return config.Descendants("EnableHotkeys").Any(
                        x => x.IsEmpty || string.IsNullOrWhiteSpace(x.Value) || x.Value.ToLowerInvariant() == "true");
            }

            return false;
        }

        private IEnumerable<XElement> GetGroups(string group)
        {
            // Descendants matches Group elements at any depth, and several groups with the same
            // name are all searched.
            return config.Descendants("Group").Where(x => (string)x.Attribute("name") == group);
        }

        private IEnumerable<XElement> GetDefinitions(string group, string type)
        {
            return GetGroups(group).Descendants("Definition").Where(x => (string)x.Attribute("type") == type);
        }

        private string GetStyle(string group, string type)
        {
            return GetDefinitions(group, type).Select(x => (string)x.Attribute("style")).FirstOrDefault();
        }

        /// <summary>
        /// This mirrors IsHeadingDisabled for the Definition entries of the Styles group.
        /// </summary>
        private bool IsStyleDisabled(string styleName)
        {
            bool isDisabled = false;

            var isdisabled = GetDefinitions("Styles", styleName).Select(x => (string)x.Attribute("disabled")).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(isdisabled))
            {
                bool.TryParse(isdisabled, out isDisabled);
            }

            return isDisabled;
        }

        private string GetTitleFromLabelElements(IEnumerable<XElement> LabelElements, string strlcid, string alternateName)
        {
            // When any label carries lcid, only an exact string match is taken: with labels for
            // 1031 and 1033, asking for 1033 gives that label and asking for 1036 falls back to
            // alternateName. Without lcid attributes the first label is used, and an empty label
            // value also falls back.
            var label = LabelElements.Any(l => l.Attribute("lcid") != null) ?
                LabelElements.FirstOrDefault(l => string.Equals(strlcid, (string)l.Attribute("lcid"))) :
                LabelElements.FirstOrDefault();

            if (label != null && !string.IsNullOrEmpty(label.Value))
            {
                return label.Value;
            }

            return alternateName;
        }
    }
}
