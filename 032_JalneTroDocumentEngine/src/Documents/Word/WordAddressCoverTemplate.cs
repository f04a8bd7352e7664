namespace JalneTro.DocumentEngine.Documents.Word
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Forms;
    using Helpers;
    using JalneTro.Shared.Document;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Wordprocessing;
    using JalneTro.Shared;
    using System.Xml.Serialization;
    using Drawing = System.Drawing.Image;
    using JalneTro.Shared.Helper;
    using Resource = JalneTro.DocumentEngine.Resource;


    #region WordAddressCoverTemplate

    /// <summary>
    /// Represents a word cover template
    /// </summary>
    [Export(typeof(IMetaTemplate))]
    public class WordAddressCoverTemplate : BaseMetaTemplate
    {
        #region BaseMetaTemplate members

        /// <summary>
        /// Gets the unique identifier of this meta template
        /// </summary>
        public override Guid Id { get { return ID; } }

        /// <summary>
        /// Gets the human-readable name of this meta template
        /// </summary>
        public override string Name
        {
            get 
            {
                return Resource.WordAddressCoverTemplateTitle;
            }
        }

        /// <summary>
        /// Gets the target application of this meta template.
        /// </summary>
        public override IApplication Application { get { return MicrosoftWord.Application; } }

        /// <summary>
        /// Gets an empty template
        /// </summary>
        /// <returns></returns>
        public override byte[] GetEmptyTemplate()
        {
            return Resource.WordTemplate;
        }

        /// <summary>
        /// Query the list of meta templates to inherit styles from
        /// </summary>
        /// <returns></returns>
        public override List<IMetaTemplate> QueryInheritedMetaTemplates()
        {
            // Styles are taken from the layout template and then the style template.
            return new List<IMetaTemplate> { new WordLayoutTemplate(), new WordStyleTemplate() };
        }

        /// <summary>
        /// Gets an icon representing this template type
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public override System.Drawing.Bitmap GetIcon(int dimension)
        {
            // Only 16 and 32 have their own icons; any other size, including 0 or negative values,
            // gets the 64-pixel icon.
            switch (dimension)
            {
                case 16: return Resource.AddressCoverTemplateMarker16;
                case 32: return Resource.AddressCoverTemplateMarker32;
                default:
                case 64: return Resource.AddressCoverTemplateMarker64;
            }
        }

        /// <summary>
        /// Gets the file content type for an item of this meta template
        /// </summary>
        public override string ContentType
        {
            get { return "Word Template"; }
        }

        #endregion

        #region Public

        /// <summary>
        /// Gets the unique identifer of this template
        /// </summary>
        public static readonly Guid ID = new Guid("5FB273BE-5E1A-4D3B-9DD6-A8760DF912C4");

        #endregion
    }

    #endregion
}
