using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using JalneTro.Shared.Document;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// Shows and hides the toolbox shapes of a Word document (logo, draft mode, fax stamper, vector
    /// signature, campaign). A toolbox shape is named "###Type###id" when it is inserted; all
    /// shapes of one type, in the body and in headers and footers, are switched together and are
    /// keyed "###Type###". A type the document has no shape of is not in ShapeStates, so its
    /// switch is disabled.
    /// </summary>
    public class ShapeStateHolder
    {
        private const string Marker = "###";

        private readonly Document document;

        /// <summary>
        /// The states are the same whatever the sender and the document language.
        /// </summary>
        public ShapeStateHolder(Document document, SenderType senderType, Func<int> languageId)
        {
            this.document = document;
        }

        /// <summary>
        /// Whether each toolbox type of the document is shown, as read by Init and set since.
        /// </summary>
        public Dictionary<string, bool> ShapeStates { get; private set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Reads the toolbox types of the document again; a type counts as shown when one of its
        /// shapes is visible.
        /// </summary>
        public void Init()
        {
            ShapeStates = ToolboxShapes()
                .GroupBy(x => x.Key)
                .ToDictionary(g => g.Key, g => g.Any(x => x.Shape.Visible == MsoTriState.msoTrue));
        }

        public bool IsShapeEnabled(string shapeTitle)
        {
            return ShapeStates.ContainsKey(shapeTitle);
        }

        public bool IsShapeVisible(string shapeTitle)
        {
            return ShapeStates.TryGetValue(shapeTitle, out var visible) && visible;
        }

        public void Toggle(string shapeTitle)
        {
            OverrideShapeState(new Dictionary<string, bool> { { shapeTitle, !IsShapeVisible(shapeTitle) } });
        }

        /// <summary>
        /// Shows or hides the shapes of each given type; types the document has no shape of stay
        /// out of ShapeStates.
        /// </summary>
        public void OverrideShapeState(Dictionary<string, bool> shapeStates)
        {
            foreach (var toolboxShape in ToolboxShapes())
            {
                if (shapeStates.TryGetValue(toolboxShape.Key, out var visible))
                {
                    toolboxShape.Shape.Visible = visible ? MsoTriState.msoTrue : MsoTriState.msoFalse;
                    ShapeStates[toolboxShape.Key] = visible;
                }
            }
        }

        private IEnumerable<(string Key, Shape Shape)> ToolboxShapes()
        {
            var headerFooterShapes = document.Sections
                .SelectMany(section => section.Headers.Concat(section.Footers))
                .SelectMany(headerFooter => headerFooter.Shapes);

            foreach (var shape in document.Shapes.Concat(headerFooterShapes))
            {
                var name = shape.Name;
                var end = name != null && name.StartsWith(Marker) ? name.IndexOf(Marker, Marker.Length, StringComparison.Ordinal) : -1;
                if (end > 0)
                {
                    yield return (name.Substring(0, end + Marker.Length), shape);
                }
            }
        }
    }
}
