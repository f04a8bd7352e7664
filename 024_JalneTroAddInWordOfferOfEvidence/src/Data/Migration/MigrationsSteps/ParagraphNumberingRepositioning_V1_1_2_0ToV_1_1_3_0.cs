using JalneTro.Shared.Document;
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps
{
	/// <seealso cref="MigrationStep" />
	internal class ParagraphNumberingRepositioning_V1_1_2_0ToV_1_1_3_0 : MigrationStep
	{
		public ParagraphNumberingRepositioning_V1_1_2_0ToV_1_1_3_0() :
			base(Version.Parse("1.1.2.0"), Version.Parse("1.1.3.0"))
		{
		}

		/// <summary>
		/// No data is changed here.
		/// </summary>
		public override void Transform(DataContainer container, object doc)
		{
		}
	}
}
