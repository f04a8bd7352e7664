/*
 * Abstract subclass of BaseApplication whose protected constructor passes id and name straight to
 * the base constructor.
 */
using System;

namespace JalneTro.DocumentEngine.Documents
{
    public abstract class OfficeApplication : BaseApplication
    {
        protected OfficeApplication( Guid id, string name)
            : base(id, name)
        {
        }
    }
}
