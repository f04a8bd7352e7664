/*
 * A serializable snapshot of a document function module's name, id, display name and user
 * commands, built by FromModule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.DocumentFunction
{
	[Serializable]
	public class DocumentFunctionMetaData
	{
		[XmlAttribute] public string Name { get; set; }

		[XmlAttribute] public Guid Id { get; set; }

		[XmlArray] public List<DocumentFunctionUserCommand> UserCommands { get; set; }

	    /// <summary>
	    /// The setter is private, so XmlSerializer does not write DisplayName, and it is lost on an
	    /// XML round trip.
	    /// </summary>
	    public string DisplayName { get; private set; }

		public static DocumentFunctionMetaData FromModule(IDocumentFunctionModule module)
		{
			var result = new DocumentFunctionMetaData();
			result.Name = module.Name;
			result.Id = module.Id;
		    result.DisplayName = module.DisplayName;
			// A null command set becomes an empty list. ToList copies it, so later changes to the
			// module's collection do not reach this object.
			result.UserCommands = module.UserCommands == null ? new List<DocumentFunctionUserCommand>() : module.UserCommands.ToList();
			return result;
		}
	}
}
