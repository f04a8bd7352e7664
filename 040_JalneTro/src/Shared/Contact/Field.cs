/*
 * Gives a common shape to lookup entries such as countries, languages, greeting formulas and
 * shipping methods: id, name, display name, language code, default flag and qualification.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public abstract class Field
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string LanguageCode { get; set; }
        public bool IsDefault { get; set; }
        public Qualification Qualification { get; set; }

        /// <summary>
        /// Example: a CountryField with DisplayName X prints "CountryField: 'X'".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: '{1}'", GetType().Name, DisplayName);
        }
    }

    public class CountryField : Field
    {
        /// <summary>
        /// Maps DisplayName to the country's text and Name to its short code.
        /// </summary>
        public Country CreateCountry()
        {
            return new Country { Name = DisplayName, ShortCode = Name };
        }
    }

    public class Language : Field
    {
    }

    public class GreetingFormula : Field
    {
        /// <summary>
        /// Only GreetingFormula creates a Qualification here; the other field types leave it null.
        /// </summary>
        public GreetingFormula()
        {
            Qualification = new Qualification();
        }
    }

    public class ShippingMethod : Field
    {
        public string TypeOfDistribution { get; set; }
        public bool IsPreselected { get; set; }
    }
}
