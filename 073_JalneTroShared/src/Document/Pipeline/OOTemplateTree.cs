using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.Shared.Document.Pipeline
{
	[Serializable]
	public class OOTemplateTree
	{
		[DataMember]
		[XmlElement("Template")]
		public OOTemplate Root { get; set; }

		[DataMember]
		[XmlAttribute]
		public CreationMode CreationMode { get; set; }

		/// <summary>
		/// XmlSerializer omits the attribute when it equals this default, so a missing attribute
		/// reads back as V1.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		[DefaultValue(PipelineVersion.V1)]
		public PipelineVersion PipelineVersion { get; set; }
	}
}
