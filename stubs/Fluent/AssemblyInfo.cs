// Stand-in for Fluent.Ribbon, which no registry serves: the XAML namespace of the library.
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]
