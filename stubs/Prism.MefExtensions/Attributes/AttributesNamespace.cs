// Stand-in for Prism 4 with its MEF extensions (Microsoft.Practices.Prism.MefExtensions), which no registry serves.
// 019's AuthorizationView.xaml.cs imports Microsoft.Practices.Prism.MefExtensions.Attributes and uses no type of it;
// this internal class only makes that namespace exist, so the using line stays as it is.
namespace Microsoft.Practices.Prism.MefExtensions.Attributes
{
    internal static class AttributesNamespace
    {
    }
}
