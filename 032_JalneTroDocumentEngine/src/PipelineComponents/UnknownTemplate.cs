using System;
using System.Collections.Generic;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Repository;

namespace JalneTro.DocumentEngine.PipelineComponents
{
	/// <summary>
	/// Class that is used for Unknown templates by the TemplateGraph/TemplateTree.
	/// <remarks>This class is used inside the TemplateGraph and TemplateTree for the ITemplate entity. Should never be used outside of those two classes, but is required to build the graph and trees.</remarks>
	/// </summary>
	public class UnknownTemplate : ITemplate
    {
		/// <param name="MetaTemplateId">MetaTemplateId of the free text template</param>
		public Guid MetaTemplateId => new Guid();

		///<param name="Configuration">Template configuration of a template</param>
		public string Configuration => null;

		///<param name="BaseTemplateId">Guid of the base template of a template</param>
		public Guid BaseTemplateId => new Guid();

		///<param name="TemplateId">TemplateId of a template</param>
		public Guid TemplateId => new Guid();

		///<param name="Id">Internal Id</param>
		public Guid Id => new Guid();

		///<param name="DocumentStaleDate">Contains the date when a template document is stale</param>
		public DateTime? DocumentStaleDate => null;

		///<param name="DocumentStaleInformation">Indicator if a template document is stale</param>
		public string DocumentStaleInformation => null;

		///<param name="TemplateDocumentFunctions">All attached DocumentFunctions of a template</param>
		public IEnumerable<IAttachedDocumentFunction> TemplateDocumentFunctions => new List<IAttachedDocumentFunction>();
		/// <summary>
		/// A new empty list is returned on every call, so the placeholder never has relations of
		/// its own.
		/// </summary>
		public IEnumerable<ITemplateRelation> TemplateRelations => new List<ITemplateRelation>(); 

        /// <summary>
		/// Supported Languages of the template
		/// </summary>
		public IEnumerable<int> SupportedLanguages => throw new NotSupportedException("The UnknownTemplate does not support SupportedLanguages (the information is missing since we do not know the template).");

		///<param name="IsPublished">Indicator if it a published template</param>
		public bool IsPublished { get { return true; } }//unknown templates can only be published, should never be the case...

		///<param name="IsDraft">Indicator if a template is a draft</param>
		public bool IsDraft { get { return true; } }//set to true for use in some statements, although it is not true in the very same statement, but it is true per definition...
    }
}
