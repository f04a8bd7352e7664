/*
 * Migration step that runs an embedded XSLT over the container's XML, read from BinaryData or Data
 * depending on xmlIsBase64, and writes the result back to the same place.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.Shared.Document;
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
	public class XsltMigrationStep : MigrationStep
	{
		private XslCompiledTransform xslt;
		private XsltArgumentList xsltArgs;
		bool xmlIsBase64;

		public XsltMigrationStep(string xsltSource, bool xmlIsBase64, Version source, Version target, XsltArgumentList xsltArgs = null)
			: base(source, target)
		{
			// Compiled once per step at construction, so a missing resource or invalid stylesheet
			// fails when the step is created.
			xslt = LoadXslt(xsltSource);
			this.xsltArgs = xsltArgs;
			this.xmlIsBase64 = xmlIsBase64;
		}
		public override void Transform(DataContainer container, object wordDoc)
		{
			string xml;
			if (xmlIsBase64)
			{
				xml = GetXmlFromBase64EncodedData(container);
			}
			else
			{
				xml = Utilities.CheckForCDATA(container.Data);
			}

			var sb = new System.Text.StringBuilder();
			var sw = new System.IO.StringWriter(sb);
			XmlTextWriter xmlWriter = new XmlTextWriter(sw);

			// Steps constructed with arguments set the parameter in that same shared list.
			var arg = xsltArgs ?? new XsltArgumentList();

			// AddParam throws on an existing parameter name, so the old value is removed first;
			// this lets repeated runs on a shared list keep working.
			arg.RemoveParam("CurrentLCID", "");
			arg.AddParam("CurrentLCID", "", System.Globalization.CultureInfo.CurrentCulture.LCID);


			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			xslt.Transform(doc, arg, xmlWriter);
			xmlWriter.Flush();
			sw.Flush();

			if (xmlIsBase64)
			{
				// StreamWriter writes UTF-8 without a byte-order mark, which
				// GetXmlFromBase64EncodedData reads back as UTF-8.
				using (var stream = new System.IO.MemoryStream())
				using (var streamWriter = new System.IO.StreamWriter(stream))
				{
					streamWriter.Write(sb.ToString());
					streamWriter.Flush();
					stream.Flush();
					container.BinaryData = stream.ToArray();
				}
			}
			else
			{
				container.Data = sb.ToString();
			}
		}

		private XslCompiledTransform LoadXslt(string key)
		{
			XslCompiledTransform transform = new XslCompiledTransform();
			// The resource name is this fixed namespace prefix plus the file name passed in as
			// key.
			var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("JalneTro.AddIn.Shared.OfferOfEvidence.Data.Migration.MigrationsSteps." + key);
			var reader = XmlReader.Create(stream);
			transform.Load(reader, XsltSettings.TrustedXslt, new XmlUrlResolver());
			reader.Close();
			stream.Dispose();
			return transform;
		}
	}
}
