using JalneTro.Shared.Document;
using System.IO;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
	/// <summary>
	/// This Class Represents steps to be executed, when opening a document, even if the version number did not change since last edit
	/// </summary>
	public abstract class OutOfOrderMigrationStep
	{
		/// <summary>
		/// No version properties, as these steps are not part of the version chain.
		/// </summary>
		public abstract void Transform(DataContainer container, object doc);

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
