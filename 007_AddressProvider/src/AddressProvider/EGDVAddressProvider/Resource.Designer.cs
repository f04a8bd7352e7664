namespace AddressProvider.EGDVAddressProvider {
    
    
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
                    resourceMan = new global::System.Resources.ResourceManager("AddressProvider.EGDVAddressProvider.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap favicon {
            get {
                object obj = ResourceManager.GetObject("favicon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SearchPersonennummer {
            get {
                return ResourceManager.GetString("SearchPersonennummer", resourceCulture);
            }
        }
        
        internal static string SearchVersichertennummer {
            get {
                return ResourceManager.GetString("SearchVersichertennummer", resourceCulture);
            }
        }
        
        internal static string SearchAmtlicherName {
            get {
                return ResourceManager.GetString("SearchAmtlicherName", resourceCulture);
            }
        }
        
        internal static string SearchRufname {
            get {
                return ResourceManager.GetString("SearchRufname", resourceCulture);
            }
        }
        
        internal static string SearchGeburtsdatum {
            get {
                return ResourceManager.GetString("SearchGeburtsdatum", resourceCulture);
            }
        }
    }
}
