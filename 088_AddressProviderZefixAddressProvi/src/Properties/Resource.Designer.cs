namespace AddressProvider.ZefixAddressProvider.Properties {
    
    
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
                    resourceMan = new global::System.Resources.ResourceManager("AddressProvider.ZefixAddressProvider.Properties.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string DisplayName {
            get {
                return ResourceManager.GetString("DisplayName", resourceCulture);
            }
        }
        
        internal static string SearchErrorNotKnown {
            get {
                return ResourceManager.GetString("SearchErrorNotKnown", resourceCulture);
            }
        }
        
        internal static string SearchErrorResultTooBig {
            get {
                return ResourceManager.GetString("SearchErrorResultTooBig", resourceCulture);
            }
        }
        
        internal static string SearchErrorTermTooShort {
            get {
                return ResourceManager.GetString("SearchErrorTermTooShort", resourceCulture);
            }
        }
        
        /// <summary>
        /// The icon, kept as PNG bytes: dotnet build embeds no bitmap resources without System.Resources.Extensions.
        /// </summary>
        internal static global::System.Drawing.Bitmap zefix {
            get {
                object obj = ResourceManager.GetObject("zefix", resourceCulture);
                return new global::System.Drawing.Bitmap(new global::System.IO.MemoryStream((byte[])obj));
            }
        }
    }
}
