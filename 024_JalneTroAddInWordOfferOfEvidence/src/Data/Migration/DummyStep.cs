/*
 * Step whose Transform changes nothing, so running it only moves the data version from source to
 * target.
 */
using JalneTro.Shared.Document;
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
	public class DummyStep : MigrationStep
	{
		public DummyStep(Version sourceVersion, Version targetVersion)
			: base(sourceVersion, targetVersion)
		{
		}

		public override void Transform(DataContainer container, object doc)
		{

		}
	}
}
