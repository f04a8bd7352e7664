#pragma warning disable 1591

namespace JalneTro.Server.DocumentParameter.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalneTro.Server.DocumentParameter.Resources.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string ButtonOK {
            get {
                return ResourceManager.GetString("ButtonOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Asks for the document parameters and writes them into the document; values can be loaded from SQL data sources..
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string DesignerButtonCancel {
            get {
                return ResourceManager.GetString("DesignerButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard.
        /// </summary>
        public static string DesignerButtonDiscard {
            get {
                return ResourceManager.GetString("DesignerButtonDiscard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string DesignerButtonSave {
            get {
                return ResourceManager.GetString("DesignerButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration cannot be opened in the designer: {0}.
        /// </summary>
        public static string Designer_Error_Message {
            get {
                return ResourceManager.GetString("Designer_Error_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration cannot be opened in the designer..
        /// </summary>
        public static string Designer_Error_Text {
            get {
                return ResourceManager.GetString("Designer_Error_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document parameter designer.
        /// </summary>
        public static string Designer_Error_Title {
            get {
                return ResourceManager.GetString("Designer_Error_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to save the changes to the configuration?.
        /// </summary>
        public static string Designer_Save_Text {
            get {
                return ResourceManager.GetString("Designer_Save_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save changes.
        /// </summary>
        public static string Designer_Save_Title {
            get {
                return ResourceManager.GetString("Designer_Save_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document Parameter.
        /// </summary>
        public static string DisplayName {
            get {
                return ResourceManager.GetString("DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value does not have the required format..
        /// </summary>
        public static string ErrorRegex {
            get {
                return ResourceManager.GetString("ErrorRegex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A value is required..
        /// </summary>
        public static string ErrorRequired {
            get {
                return ResourceManager.GetString("ErrorRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The query placeholder '{0}' matches no data node..
        /// </summary>
        public static string QueryPlaceHolderNotFoundInDataNodes {
            get {
                return ResourceManager.GetString("QueryPlaceHolderNotFoundInDataNodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The radio buttons bound to '{0}' must have distinct initial values..
        /// </summary>
        public static string VerifyCyclic_RadioButton {
            get {
                return ResourceManager.GetString("VerifyCyclic_RadioButton", resourceCulture);
            }
        }
    }
}
