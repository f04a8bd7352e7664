/*
 * Describes one user command of a document function: its command text, name, label, image and
 * keyboard shortcut, serialized as XML.
 */
using System;
using System.Windows.Input;
using System.Xml.Serialization;

namespace JalneTro.Shared.DocumentFunction
{
	[Serializable]
	public class DocumentFunctionUserCommand
	{
		[XmlAttribute] public string Command { get; set; }
		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public string Label { get; set; }
		/// <summary>
		/// XmlSerializer writes a byte array attribute as base64 text.
		/// </summary>
		[XmlAttribute] public byte[] Image { get; set; }

		[XmlElement]
		public Shortcut Shortcut { get; set; }
	}

	[Serializable]
	public class Shortcut
	{
		/// <summary>
		/// Enum values are written as their member names.
		/// </summary>
		[XmlAttribute]
		public Key Key { get; set; }

		[XmlAttribute]
		public ModifierKeys Modifiers { get; set; }
	}
}
