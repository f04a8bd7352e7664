/*
 * Describes a template as a serializable tree node: each node carries two Guid attributes and two
 * recursive lists of further templates, and the read-only Specified flags keep XmlSerializer from
 * writing either list when it is null or empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document.Pipeline
{
	[Serializable]
	public class OOTemplate
	{
		[DataMember]
		[XmlAttribute]
		public Guid tId { get; set; }
	
		[DataMember]
		[XmlAttribute]
		public Guid internalTId { get; set; }
	
		[DataMember]
		[XmlArray("BasedOn")]
		[XmlArrayItem("Template")]
		public List<OOTemplate> BasedOn { get; set; } = new List<OOTemplate>();

		[DataMember]
		[XmlArray("SubDocuments")]
		[XmlArrayItem("Template")]
		public List<OOTemplate> SubTemplates { get; set; } = new List<OOTemplate>();

		/// <summary>
		/// By the XmlSerializer Specified convention, returning false for an empty list leaves the
		/// BasedOn element out of the output.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool BasedOnSpecified => BasedOn != null && BasedOn.Count > 0;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool SubTemplatesSpecified => SubTemplates != null && SubTemplates.Count > 0;
	}
}
