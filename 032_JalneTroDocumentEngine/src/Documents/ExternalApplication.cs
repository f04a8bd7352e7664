using System;
using System.ComponentModel.Composition;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentEngine.Documents
{
    /// <summary>
    /// Container for external application meta templates.
    /// </summary>
    [Export(typeof(IApplication))]
    public class ExternalApplication : BaseApplication
    {
        /// <summary>
        /// Gets an exemplary instance.
        /// </summary>
        public static readonly IApplication Application = new ExternalApplication();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalApplication"/> class.
        /// </summary>
        public ExternalApplication()
            : base(new Guid("5FF4FD9F-29A0-4DB0-90D4-AA31DCA02749"), Resource.ExternalApplicationsTitle)
        {
        }
    }
}
