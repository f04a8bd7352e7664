using System;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentEngine.Documents
{
    /// <summary>
    /// Base class for applications that host meta templates.
    /// </summary>
    public abstract class BaseApplication : IApplication
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseApplication"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        protected BaseApplication(Guid id, string name)
        {
            // Id and Name are set only here; their private setters keep them fixed for the
            // object's lifetime.
            Id = id;
            Name = name;
        }

        /// <summary>Gets the identifier.</summary>
        public Guid Id { get; private set; }

        /// <summary>Gets the name.</summary>
        public string Name { get; private set; }

        /// <summary>Returns the Sender Type of this Application</summary>
        public virtual SenderType SenderType => default(SenderType);
    }
}
