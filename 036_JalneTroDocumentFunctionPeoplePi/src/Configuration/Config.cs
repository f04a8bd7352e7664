using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.DocumentFunction.PeoplePicker.Configuration
{
	/// <summary>
	///     Konfiguration des PeoplePickers: woher die Personen kommen, wie ihre Attribute auf Felder
	///     abgebildet werden und welche Felder ins Profil geschrieben werden.
	/// </summary>
	[XmlRoot("Configuration")]
	public class Config
	{
		public Provider Provider { set; get; }

		/// <summary>
		///     Mapping im Format des UserFieldMappingConverters, z.B.
		///     &lt;FieldMapping&gt;&lt;ContactElement id="FirstName"&gt;givenName&lt;/ContactElement&gt;&lt;/FieldMapping&gt;
		/// </summary>
		[XmlAnyElement("FieldMapping")]
		public XElement FieldMapping { set; get; }

		public FieldsToProfileMapping FieldsToProfileMapping { set; get; }
	}

	public class Provider
	{
		public ProviderLdap Ldap { set; get; }
	}

	public class ProviderLdap
	{
		public string Connection { set; get; }

		public string User { set; get; }

		public string Password { set; get; }

		public string AuthType { set; get; }

		public string Filter { set; get; }

		/// <summary>
		///     Die zu ladenden LDAP-Attribute, durch Komma oder Semikolon getrennt; das erste ist
		///     das Hauptattribut einer Person.
		/// </summary>
		public string PropertiesToLoad { set; get; }

		public string[] GetSplittedPropertiesToLoad()
		{
			return (PropertiesToLoad ?? string.Empty)
				.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(x => x.Trim())
				.Where(x => x.Length > 0)
				.ToArray();
		}
	}

	public class FieldsToProfileMapping
	{
		[XmlElement("Map")]
		public List<FieldsToProfileMappingMapEntry> Mappings { set; get; } = new List<FieldsToProfileMappingMapEntry>();
	}

	/// <summary>
	///     Source ist ein Feld aus dem FieldMapping, Target die Id des Profilfeldes im Dokument.
	/// </summary>
	public class FieldsToProfileMappingMapEntry
	{
		[XmlAttribute]
		public string Source { set; get; }

		[XmlAttribute]
		public string Target { set; get; }
	}
}
