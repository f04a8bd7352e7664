namespace AddressProvider.CreativAddressProvider {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AddressProvider.CreativAddressProvider.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string CreativeAddressProvider {
            get {
                return ResourceManager.GetString("CreativeAddressProvider", resourceCulture);
            }
        }
        
        /// <summary>
        /// The icon, kept as PNG bytes: dotnet build embeds no bitmap resources without System.Resources.Extensions.
        /// </summary>
        internal static global::System.Drawing.Bitmap Creativ {
            get {
                object obj = ResourceManager.GetObject("Creativ", resourceCulture);
                return new global::System.Drawing.Bitmap(new global::System.IO.MemoryStream((byte[])obj));
            }
        }
    }
}
