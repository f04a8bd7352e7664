/*
 * Represents a date field in a custom data node tree: a node is built from an XML element or from
 * a local date, and ToString writes it back as a DateTime element. Reading tries the element's
 * text first, then an integer day offset from today, then today itself, so parsing always leaves a
 * DateTime value. Writing emits the attributes listed by GetAttributesForDeserialization and the
 * date in UTC XML form. Reading converts back to local time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class DateTimeNode : CustomDataNode
    {
        public const string DateTimeFormat = "yyyy'-'MM'-'dd";
        public const string ElementName = "DateTime";

        public DateTimeNode()
            : this(System.DateTime.Today)
        {
        }

        public DateTimeNode(DateTime now)
        {
            // Only local values are accepted; DateTime.Today, used by the parameterless
            // constructor, is always Local, so that path passes.
            if (now.Kind != DateTimeKind.Local)
            {
                throw new ArgumentException("Parameter 'now' must be of DateTimeKind 'Local' when creating a DateTimeNode.", nameof(now));
            }

            DateTime = now;
        }

        public DateTimeNode(XElement element)
            : base(element)
        {
            DateFormat = element.AttributeCaseIrrelevant("Format", string.Empty);
            Calendar = element.AttributeCaseIrrelevant("Calendar", string.Empty);
            Offset = element.AttributeCaseIrrelevant("Offset", (string)null);
            // Must run after Offset is read, since the offset is the fallback when the element has
            // no text.
            DateTime = DetermineDateTime(element.Value, Offset);
        }

        private static DateTime DetermineDateTime(string elementValue, string offset)
        {
            DateTime dateTime;

            if (!string.IsNullOrEmpty(elementValue))
            {
                try
                {
                    // Text is tried first as an XML Schema date converted to local time; any
                    // exception falls through to the culture-dependent parse below.
                    dateTime = XmlConvert.ToDateTime(elementValue, XmlDateTimeSerializationMode.Local);
                }
                catch (Exception)
                {
                    var parsedDate = System.DateTime.TryParse(elementValue, CultureInfo.CurrentUICulture, DateTimeStyles.None, out var outDateTime);
                    // Text that neither parser accepts yields today instead of an error.
                    dateTime = parsedDate ? outDateTime : System.DateTime.Today;
                }
            }
            else if (!string.IsNullOrWhiteSpace(offset))
            {
                // parse as offset
                bool tryParse = int.TryParse(offset, out var parsedOffset);

                // An offset counts whole days from today: "-3" gives three days ago and "7" one
                // week ahead, while a non-integer such as "abc" gives today.
                if (tryParse)
                {
                    dateTime = System.DateTime.Today;
                    dateTime = dateTime.AddDays(parsedOffset);
                }
                else
                {
                    dateTime = System.DateTime.Today;
                }
            }
            else
            {
                dateTime = System.DateTime.Today;
            }

            return dateTime;
        }

        [DataMember]
        [XmlAttribute]
        public string Offset { get; set; }

        [DataMember]
        [XmlAttribute]
        public string DateFormat { get; set; }

        [DataMember]
        [XmlAttribute]
        public string Calendar { get; set; }

        [DataMember]
        public DateTime? DateTime { get; set; }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            // The lid attribute carries the native name of the current UI culture, not a value
            // read from the element.
            var lid = CultureInfo.CurrentUICulture.LCID;
            return new[]
            {
                new AttributeToDeserialize("id", SecurityElement.Escape(Id)),
                new AttributeToDeserialize("lid", CultureInfo.GetCultureInfo(lid).NativeName),
                new AttributeToDeserialize("format", DateFormat), 
                new AttributeToDeserialize("calendar", Calendar),
                new AttributeToDeserialize("offset", Offset),
                new AttributeToDeserialize("row", Row),
                new AttributeToDeserialize("column", Column),
                new AttributeToDeserialize("columnspan", ColumnSpan),
                new AttributeToDeserialize("locked", Locked),
                new AttributeToDeserialize("label", SecurityElement.Escape(Label)),
                new AttributeToDeserialize("readonly", ReadOnly),
                new AttributeToDeserialize("visible", Visible),
                new AttributeToDeserialize("tooltip", SecurityElement.Escape(Tooltip)),
                new AttributeToDeserialize("tracked", Tracked)
            };
        }

        public override string ToString()
        {
            var result = CreateAttributesDeserializedString();
            if (DateTime.HasValue)
            {
                var date = DateTime.Value;
                // Only a DateTime explicitly set to null reaches the self-closing form below,
                // since every constructor assigns a date.
                return $"<DateTime{result}>{XmlConvert.ToString(date, XmlDateTimeSerializationMode.Utc)}</DateTime>";
            }

            return $"<DateTime{result} />";
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            // The copy takes only Id and Label and resets the date to today; Offset, DateFormat
            // and Calendar are not carried over, and isDesignMode has no effect.
            return new DateTimeNode
            {
                Id = this.Id,
                Label = this.Label,
                DateTime = System.DateTime.Today
            };
        }
    }
}
