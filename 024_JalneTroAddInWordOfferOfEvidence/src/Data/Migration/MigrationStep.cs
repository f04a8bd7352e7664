/*
 * Base class for one migration step from SourceVersion to TargetVersion; subclasses rewrite the
 * container's data in Transform.
 */
using JalneTro.Shared.Document;
using System;
using System.IO;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
	public abstract class MigrationStep
	{
		public abstract void Transform(DataContainer container, object doc);

		public Version TargetVersion { get; private set; }
		public Version SourceVersion { get; private set; }

		public MigrationStep(Version sourceVersion, Version targetVersion)
		{
			TargetVersion = targetVersion;
			SourceVersion = sourceVersion;
		}

		/// <summary>
		/// Reads the raw BinaryData bytes as text, as UTF-8 unless a byte-order mark selects
		/// another encoding.
		/// </summary>
		protected string GetXmlFromBase64EncodedData(DataContainer container)
		{
			MemoryStream ms = new MemoryStream(container.BinaryData);
			StreamReader reader = new StreamReader(ms);
			string xml = reader.ReadToEnd();
			reader.Dispose();
			ms.Dispose();
			return xml;
		}
	}
}
