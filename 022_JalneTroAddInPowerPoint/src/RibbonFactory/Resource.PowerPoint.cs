namespace JalneTro.AddIn.PowerPoint.RibbonFactory {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalneTro.AddIn.PowerPoint.RibbonFactory.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Design.
        /// </summary>
        internal static string DesignBindingPaneSlideMasterLabel {
            get {
                return ResourceManager.GetString("DesignBindingPaneSlideMasterLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document agenda.
        /// </summary>
        internal static string DesignBindingTaskPanelLabel {
            get {
                return ResourceManager.GetString("DesignBindingTaskPanelLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to JalneTro.
        /// </summary>
        internal static string groupJalneTroHomeSlideMasterLabel {
            get {
                return ResourceManager.GetString("groupJalneTroHomeSlideMasterLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open JalneTro.
        /// </summary>
        internal static string OpenJalneTroHomeSlideMasterLabel {
            get {
                return ResourceManager.GetString("OpenJalneTroHomeSlideMasterLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the ribbon XML for PowerPoint 2007.
        /// </summary>
        internal static string PowerPointRibbon2007 {
            get {
                return ResourceManager.GetString("PowerPointRibbon2007", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the ribbon XML for PowerPoint 2010.
        /// </summary>
        internal static string PowerPointRibbon2010 {
            get {
                return ResourceManager.GetString("PowerPointRibbon2010", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the ribbon XML for PowerPoint 2013 and later.
        /// </summary>
        internal static string PowerPointRibbon2013 {
            get {
                return ResourceManager.GetString("PowerPointRibbon2013", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create Document from Template….
        /// </summary>
        internal static string SaveDocumentPreviewLabel {
            get {
                return ResourceManager.GetString("SaveDocumentPreviewLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create Document from Template….
        /// </summary>
        internal static string SaveDocumentPreviewSlideMasterLabel {
            get {
                return ResourceManager.GetString("SaveDocumentPreviewSlideMasterLabel", resourceCulture);
            }
        }
    }
}
