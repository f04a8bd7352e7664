[System.CodeDom.Compiler.GeneratedCode("System.Xml.Xsl.XslCompiledTransform", "4.0.0.0")]
public static partial class ContactMappingConverter {
    private static System.Xml.XPath.XPathNavigator SyncToNavigator(System.Xml.XPath.XPathNavigator navigatorThis, System.Xml.XPath.XPathNavigator navigatorThat) {
        if (navigatorThis != null && navigatorThis.MoveTo(navigatorThat)) {
            return navigatorThis;
        }
        return navigatorThat.Clone();
    }

    private static void Execute(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        InitializeGlobals(runtime);
        Root(runtime);
    }

    private static void Root(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteStartRoot();
        ApplyRootTemplate(runtime, runtime.ExternalContext.DefaultDataSource);
        output.WriteEndRoot();
    }
}
