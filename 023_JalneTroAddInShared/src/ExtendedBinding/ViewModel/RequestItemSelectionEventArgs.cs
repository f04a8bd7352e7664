using System;

namespace JalneTro.AddIn.Shared.ExtendedBinding.ViewModel
{
    /// <summary>
    ///     Provides a meaningful event args for a request item selection through the tenant view.
    /// </summary>
    public class RequestItemSelectionEventArgs : EventArgs
    {
        /// <summary>
        ///     Gets or sets the unique Tag.
        /// </summary>
        public string Tag { get; set; }

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="RequestItemSelectionEventArgs" /> class
        ///     with no values.
        /// </summary>
        public RequestItemSelectionEventArgs() : this(string.Empty)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RequestItemSelectionEventArgs" /> class
        ///     with a <paramref name="tag" />.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public RequestItemSelectionEventArgs(string tag)
        {
            // The parameterless constructor passes an empty string here, so Tag starts empty
            // rather than null; a caller may still pass null explicitly.
            Tag = tag;
        }

        #endregion
    }
}
