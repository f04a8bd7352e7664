// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: ViewSortHintAttribute.
using System;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Orders a view among the views of its region: by hint, ordinal; views without a hint come first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            this.Hint = hint;
        }

        public string Hint { get; private set; }
    }
}
