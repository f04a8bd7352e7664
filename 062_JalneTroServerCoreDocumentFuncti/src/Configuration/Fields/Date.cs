/*
 * Defines a form date field that holds either a fixed local date or a date relative to today, the
 * first of the month or the first of the year, shifted by month and day offsets. The fixed date
 * and the relative option are written to XML as attributes through string proxies, the date in an
 * ISO 8601 date-only form. Each setter of Value, RelativeDate and the two offsets runs
 * ThrowOnInvalid, so a fixed date and any relative setting cannot be stored together. Callers
 * switching modes must clear one side before setting the other, as SetValue and SetStringValue do.
 * CalculatedValue resolves the date at read time and feeds the output node.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    [Serializable]
    public class Date : BaseField
    {
        #region Property/-ies

        /// <summary>
        /// Quoted dashes are literal and only year, month and day are written, so any time of day
        /// is dropped on serialization, e.g. 1900-01-01.
        /// </summary>
        public const string DateTimeFormat = "yyyy'-'MM'-'dd"; // ISO 8601

        /// <summary>
        /// Fixed date; when non-null, RelativeDate must be null and both offsets zero.
        /// </summary>
        private DateTime? _value;
        private RelativeDateOption? _relativeDate;
        /// <summary>
        /// Offsets default to zero, which keeps them out of the XML and allows a fixed Value.
        /// </summary>
        private int _offsetDays = 0;
        private int _offsetMonths = 0;


        /// <summary>
        ///     Value
        /// </summary>
        /// <remarks>
        ///     To serialize as intended use <see cref="XmlAttribute.AttributeName" />
        ///     since output should look like "Value" but can't be serialized directly due to nullable type.
        /// </remarks>
        [XmlIgnore]
        public DateTime? Value
        {
            get => _value;
            set
            {
                // Null is accepted and clears the fixed date; only non-null values are checked for
                // kind.
                if (value != null)
                {
                    DateTime valueNotNull = value.Value;
                    // Utc and Unspecified are both rejected, so a stored date is Local, matching
                    // the dates CalculateDate builds.
                    if (valueNotNull.Kind != DateTimeKind.Local)
                    {
                        throw
                            new ArgumentOutOfRangeException(
                                nameof(value), // example: "Error in property myProp.", -> myProp is paramName
                                $"{nameof(Value)} of {nameof(Date)} must always have {DateTimeKind.Local} as {nameof(DateTimeKind)}. " +
                                $"Tried to set {valueNotNull} ({valueNotNull.ToLongDateString()} {valueNotNull.ToLongTimeString()}) " +
                                $"with kind {valueNotNull.Kind}.");
                    }
                }
                // Assigned before the check because ThrowOnInvalid reads the backing fields; with
                // a relative option or nonzero offset present the call throws
                // InvalidOperationException.
                _value = value;
                ThrowOnInvalid();
            }
        }

        /// <summary>
        /// ISO 8601 only
        /// </summary>
        [XmlAttribute(AttributeName = nameof(Value))]
        public string SerializableValue
        {
            get
            {
                if (Value == null)
                    return null;

                // Emits only the date part in the fixed format.
                return XmlConvert.ToString(Value.Value, DateTimeFormat);
            }
            set
            {
                // Null or empty input means no fixed date rather than a parse error.
                if (string.IsNullOrEmpty(value))
                {
                    Value = null;
                }
                else
                {
                    DateTime reconstructedDate;

                    try
                    {
                        reconstructedDate = XmlConvert.ToDateTime(value, DateTimeFormat);
                    }
                    catch (FormatException formatException)
                    {
                        // Rethrown with the expected format in the message and the original
                        // exception kept as inner exception.
                        throw new FormatException(
                            $"Date '{value}' does not have correct form. Expected format: " +
                            $"{DateTimeFormat} – example: 1900-01-01", formatException);
                    }

                    // Forced to Local so the Value setter, which accepts only Local kind, does not
                    // reject the parsed date; the clock value itself is not converted.
                    DateTime valueAsLocal = DateTime.SpecifyKind(reconstructedDate, DateTimeKind.Local);

                    Value = valueAsLocal;
                }
            }
        }

        /// <summary>
        /// XmlSerializer consults this and omits the Value attribute when no fixed date is set.
        /// </summary>
        public bool ShouldSerializeSerializableValue()
        {
            return Value != null;
        }

        /// <summary>
        ///     RelativeDate
        /// </summary>
        /// <remarks>
        ///     To serialize as intended use <see cref="XmlAttribute.AttributeName" />
        ///     since output should look like "RelativeDate" but can't be serialized directly due to nullable type.
        /// </remarks>
        [XmlIgnore]
        public RelativeDateOption? RelativeDate
        {
            get => _relativeDate;
            set
            {
                _relativeDate = value;
                ThrowOnInvalid();
            }
        }

        /// <summary>
        /// String proxy for RelativeDate: the getter writes the enum member name, the setter parses
        /// with Enum.TryParse and throws InvalidOperationException listing the allowed names for
        /// null or unmatched text, then assigns through RelativeDate so the invariant check runs.
        /// </summary>
        [XmlAttribute(AttributeName = nameof(RelativeDate))]
        public string SerializableRelativeDate
        {
            get => _relativeDate?.ToString();
            set { RelativeDate = Enum.TryParse(value, out RelativeDateOption parsedEnumValue) ? parsedEnumValue : throw new InvalidOperationException($"{nameof(Date)} has {nameof(RelativeDate)} set to '{value}' which is invalid. Allowed values: {string.Join(", ", Enum.GetNames(typeof(RelativeDateOption)))}"); ; _relativeDate = RelativeDate; } // hint: working but ugly workaround to serialize enum including setter (since only getter is bugged).
        }

        public bool ShouldSerializeSerializableRelativeDate()
        {
            return RelativeDate != null;
        }

        /// <summary>
        /// Day offset, added after the month offset; it has an effect only together with
        /// RelativeDate.
        /// </summary>
        [XmlAttribute]
        public int OffsetDays
        {
            get => _offsetDays;
            set
            {
                _offsetDays = value;
                ThrowOnInvalid();
            }
        }

        /// <summary>
        /// Zero offsets are left out of the XML.
        /// </summary>
        public bool ShouldSerializeOffsetDays()
        {
            return OffsetDays != 0;
        }

        [XmlAttribute()]
        public int OffsetMonths
        {
            get => _offsetMonths;
            set
            {
                _offsetMonths = value;
                ThrowOnInvalid();
            } 
        }

        public bool ShouldSerializeOffsetMonths()
        {
            return OffsetMonths != 0;
        }
        
        [XmlAttribute]
        public string Format { get; set; }
        /// <summary>
        /// Virtual so hidden subclasses can replace it; ShouldSerializeRequired writes it only when
        /// true.
        /// </summary>
        [XmlAttribute]
        public virtual bool Required { get; set; }
        public virtual bool ShouldSerializeRequired()
        {
            return Required;
        }

        /// <summary>
        /// Routes through SerializableValue, so text uses the same ISO format, empty text clears
        /// the date and parsed dates become Local.
        /// </summary>
        [XmlIgnore]
        public override string ValueAsString
        {
            get => SerializableValue;
            set => SerializableValue = value;
        }

        [XmlIgnore]
        public DateTime? CalculatedValue
        {
            // Checks the invariant first, then returns the relative date computed now, or the
            // fixed Value when no relative option is set, which is null when neither is set.
            get
            {
                ThrowOnInvalid();
                return CalculateDate(RelativeDate, OffsetMonths, OffsetDays, Value);
            }
        }

        [XmlIgnore]
        public override bool IsHidden => false;

        #endregion

        #region Static methods

        /// <summary>
        /// Resolves a relative option against the current local clock. Months are added before
        /// days: FirstDayOfMonth with offsetMonths 1 and offsetDays -1 gives the first of next
        /// month minus one day, the last day of this month, while days first would carry the
        /// previous month's last day number into this month, which differs when the month lengths
        /// differ. AddMonths clamps the day to the target month's length.
        /// </summary>
        public static DateTime? CalculateDate(RelativeDateOption? relativeDateOption, int offsetMonths, int offsetDays, DateTime? value)
        {
            if (relativeDateOption != null)
            {
                DateTime resultingDate;
                switch (relativeDateOption.Value)
                {
                    case RelativeDateOption.Today:
                        resultingDate = DateTime.Now.Date; // .Date is important since DateTime.Now may contain timespan
                        break;
                    case RelativeDateOption.FirstDayOfMonth:
                        // Current year and month at midnight, with Local kind so results match the
                        // rule on Value.
                        resultingDate = new DateTime(year: DateTime.Now.Year, month: DateTime.Now.Month, day: 1, hour: 0, minute: 0, second: 0, DateTimeKind.Local);
                        break;
                    case RelativeDateOption.FirstDayOfYear:
                        resultingDate = new DateTime(year: DateTime.Now.Year, month: 1, day: 1, hour: 0, minute: 0, second: 0, DateTimeKind.Local);
                        break;
                    default:
                        // Reached by enum values outside the three members, such as a numeric
                        // string accepted by Enum.TryParse.
                        throw new ArgumentOutOfRangeException(nameof(RelativeDate));
                }

                if (offsetMonths != 0)
                    resultingDate = resultingDate.AddMonths(offsetMonths);

                if (offsetDays != 0)
                    resultingDate = resultingDate.AddDays(offsetDays);

                return resultingDate;
            }
            else
            {
                // Without a relative option the offsets are ignored and the fixed value, possibly
                // null, is returned unchanged.
                return value;
            }
        }
        #endregion

        #region Instance methods

        /// <summary>
        /// Either value or relative dates should be set.
        /// </summary>
        private void ThrowOnInvalid()
        {
            // A relative option alone, offsets alone, or nothing set all pass here; offsets
            // without RelativeDate are reported by Validate instead.
            if (_value != null && (_relativeDate != null || _offsetDays != 0 || _offsetMonths != 0))
            {
                var message = $"{nameof(Date)} has invalid state as {nameof(Value)} ist set but also relative date options are set: " +
                    $"{nameof(RelativeDate)}, {nameof(OffsetMonths)} and/or {nameof(OffsetDays)}";
                throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Clears the relative settings before assigning so the invariant check in the Value setter
        /// passes; the cast accepts null or a boxed DateTime and throws InvalidCastException for
        /// anything else.
        /// </summary>
        public override void SetValue(object value)
        {
            RelativeDate = null;
            OffsetMonths = OffsetDays = 0;

            Value = (DateTime?)value;
        }

        /// <summary>
        /// Clears the relative settings first for the same reason before the base class handles the
        /// string.
        /// </summary>
        public override void SetStringValue(string value)
        {
            RelativeDate = null;
            OffsetMonths = OffsetDays = 0;

            base.SetStringValue(value);
        }

        /// <summary>
        /// Records errors and warnings in the result instead of throwing, so all problems of one
        /// field are collected.
        /// </summary>
        public override void Validate(ExecutionResult executionResult)
        {
            base.Validate(executionResult);

            var type = nameof(Date);

            // Mandatory
            if (string.IsNullOrEmpty(Format))
            {
                var message = $"{type} with {nameof(Id)} '{Id}' has no {nameof(Format)} which is required.";
                executionResult.AddError(message, message);
            }

            // Optional
            if (ShouldSerializeRequired() && Required &&  string.IsNullOrWhiteSpace(ValidationMessage))
            {
                // ShouldSerializeRequired is tested first and short-circuits, so in HiddenDate,
                // where it returns false, the throwing Required and ValidationMessage getters are
                // never read.
                var message = $"{type} with {nameof(Id)} '{Id}' has {nameof(Required)} set to {true} and has no {nameof(ValidationMessage)}.";
                executionResult.AddWarning(message, message);
            }

            // Optional
            if (ShouldSerializeRequired() && !Required && !string.IsNullOrWhiteSpace(ValidationMessage))
            {
                var message = $"{type} with {nameof(Id)} '{Id}' has a {nameof(ValidationMessage)} while {nameof(Required)} is not set to {true}.";
                executionResult.AddWarning(message, message);
            }

            // invalid combination
            if (RelativeDate != null && Value != null)
            {
                var message = $"{type} with {nameof(Id)} '{Id}' has {nameof(RelativeDate)} set (to {RelativeDate}) and also has set a {nameof(Value)} ('{XmlConvert.ToString(Value.Value, DateTimeFormat)}') which is not allowed.";
                executionResult.AddError(message, message);
            }

            // invalid combination
            if (_offsetDays != 0 && RelativeDate == null)
            {
                // Offsets only shift a relative base and CalculateDate ignores them otherwise, so
                // they are reported as an error.
                var message = $"{type} with {nameof(Id)} '{Id}' has an {nameof(OffsetDays)} of {_offsetDays} while {nameof(RelativeDate)} is not set which is not allowed.";
                executionResult.AddError(message, message);
            }

            // invalid combination
            if (_offsetMonths != 0 && RelativeDate == null)
            {
                var message = $"{type} with {nameof(Id)} '{Id}' has an {nameof(OffsetMonths)} of {_offsetMonths} while {nameof(RelativeDate)} is not set which is not allowed.";
                executionResult.AddError(message, message);
            }
        }
        internal override CustomDataNode ToCustomDataNode()
        {
            // Uses CalculatedValue, so relative dates are resolved against the clock at conversion
            // time and an invalid state throws here.
            return new DateTimeNode { Id = IdWithPrefix, DateTime = CalculatedValue, DateFormat = Format };
        }

        #endregion

        public override object GetRawValue()
        {
            // Returns the stored fixed date, not the calculated one, so a field with a relative
            // date yields null.
            return Value;
        }
    }
}
