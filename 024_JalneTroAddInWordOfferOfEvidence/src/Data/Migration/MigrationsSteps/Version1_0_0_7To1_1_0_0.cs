using JalneTro.Shared.Document;
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps
{
	/// <summary>
	/// Migrate DataPackage to new Container-based structure
	/// </summary>
	public class Version1_0_0_7To1_1_0_0 : MigrationStep
	{
		public Version1_0_0_7To1_1_0_0() :
			base(new Version(1, 0, 0, 7), new Version(1, 1, 0, 0))
		{
		}
		public override void Transform(DataContainer container, object doc)
		{
			// BinaryData itself is left as it was.
			string xml = GetXmlFromBase64EncodedData(container);
			container.Data = xml;
		}
	}
}
