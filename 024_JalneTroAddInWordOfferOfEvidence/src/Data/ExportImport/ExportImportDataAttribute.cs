using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.ExportImport
{
	/// <summary>
	/// Marks a property or type as importable/exportable
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct)]
	public class ExportImportDataAttribute : Attribute
	{
		/// <summary>
		/// The ASCII identifier used to identify this exportable field
		/// </summary>
		public readonly string Identifier;
		/// <summary>
		/// The default value that is used in case no value is exported (known as empty value for sending to choice lists)
		/// </summary>
		public readonly object DefaultValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExportImportDataAttribute"/> class.
		/// </summary>
		/// <param name="identifier">The identifier used for exporting/importing this primitive. Can not be null, empty, whitespace only or not ASCII</param>
		/// <param name="defaultValue">The default value used as default value in from sources (like choice lists)</param>
		public ExportImportDataAttribute(string identifier, object defaultValue = null)
		{
			// Both fields are assigned before validation, but a failed check still throws out of
			// the attribute's construction.
			Identifier = identifier;
			DefaultValue = defaultValue;

			//throw, if string is null, empty or whitespace only
			if (string.IsNullOrWhiteSpace(identifier))
			{
				throw new NotSupportedException("Only ASCII strings that are not null nor empty nor whitespace only!");
			}

			//throw if not ascii
			if(System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(identifier))!=identifier)
			{
				throw new NotSupportedException("Only ASCII strings that are not null nor empty nor whitespace only!");
			}
		}
	}
}
