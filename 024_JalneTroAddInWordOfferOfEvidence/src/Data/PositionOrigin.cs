using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    /// <summary>
    /// The origin of the position translation of the stamp offset, relative to the page border.
    /// </summary>
    [Serializable]
    public enum PositionOrigin
    {
        /// <summary>
        /// Here the origin (0,0) is in the top left of the page border, as if the page starts only where the border is without first having been moved by its width and height.
        /// </summary>
        TopLeft,

        /// <summary>
        /// Here the origin (0,0) is in the top right of the page border, as if the page starts only where the border is without first having been moved by its width and height.
        /// </summary>
        TopRight,

        /// <summary>
        /// Here the origin (0,0) is in the bottom left of the page border, as if the page starts only where the border is without first having been moved by its width and height.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Here the origin (0,0) is in the bottom right of the page border, as if the page starts only where the border is without first having been moved by its width and height.
        /// </summary>
        BottomRight
    }
}
