/*
 * Exception that records why a migration failed, the version pair being converted and the target
 * version, and builds its message from these in place of the empty base message.
 */
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
	public class MigrationException : Exception
	{
		public MigrationExcetptionDetail Detail { get; private set; }
		public Version From { get; private set; }
		public Version To { get; private set; }
		public Version Target { get; private set; }

		public MigrationException(MigrationExcetptionDetail detail, Version from, Version to, Version target, Exception innerException = null) : base("", innerException)
		{
			Detail = detail;
			From = from;
			To = to;
			Target = target;
		}

		public override string Message
		{
			get
			{
				// Null versions appear as empty text.
				return string.Format("MigrationException ({0}) happened during conversion from {1} to {2} with target version {3}", Detail.ToString(), From, To, Target);
			}
		}
	}
}
