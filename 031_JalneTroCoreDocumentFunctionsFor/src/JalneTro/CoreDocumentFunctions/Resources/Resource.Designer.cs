namespace JalneTro.CoreDocumentFunctions.Resources {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalneTro.CoreDocumentFunctions.Resources.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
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

        public static string Forms_Editor_AddElement {
            get {
                return ResourceManager.GetString("Forms_Editor_AddElement", resourceCulture);
            }
        }

        public static string Forms_Editor_Cancel {
            get {
                return ResourceManager.GetString("Forms_Editor_Cancel", resourceCulture);
            }
        }

        public static string Forms_Editor_Choice_Option_NotEmpty {
            get {
                return ResourceManager.GetString("Forms_Editor_Choice_Option_NotEmpty", resourceCulture);
            }
        }

        public static string Forms_Editor_Choice_Option_Unique {
            get {
                return ResourceManager.GetString("Forms_Editor_Choice_Option_Unique", resourceCulture);
            }
        }

        public static string Forms_Editor_Choice_Options {
            get {
                return ResourceManager.GetString("Forms_Editor_Choice_Options", resourceCulture);
            }
        }

        public static string Forms_Editor_Choice_Placeholder {
            get {
                return ResourceManager.GetString("Forms_Editor_Choice_Placeholder", resourceCulture);
            }
        }

        public static string Forms_Editor_Choice_PreselectedValue {
            get {
                return ResourceManager.GetString("Forms_Editor_Choice_PreselectedValue", resourceCulture);
            }
        }

        public static string Forms_Editor_Date_Format {
            get {
                return ResourceManager.GetString("Forms_Editor_Date_Format", resourceCulture);
            }
        }

        public static string Forms_Editor_Date_PreselectedValue {
            get {
                return ResourceManager.GetString("Forms_Editor_Date_PreselectedValue", resourceCulture);
            }
        }

        public static string Forms_Editor_Date_PreselectedValue_FirstOfMonth {
            get {
                return ResourceManager.GetString("Forms_Editor_Date_PreselectedValue_FirstOfMonth", resourceCulture);
            }
        }

        public static string Forms_Editor_Date_PreselectedValue_FirstOfYear {
            get {
                return ResourceManager.GetString("Forms_Editor_Date_PreselectedValue_FirstOfYear", resourceCulture);
            }
        }

        public static string Forms_Editor_Date_PreselectedValue_Offset {
            get {
                return ResourceManager.GetString("Forms_Editor_Date_PreselectedValue_Offset", resourceCulture);
            }
        }

        public static string Forms_Editor_Date_PreselectedValue_OffsetDays {
            get {
                return ResourceManager.GetString("Forms_Editor_Date_PreselectedValue_OffsetDays", resourceCulture);
            }
        }

        public static string Forms_Editor_Date_PreselectedValue_OffsetMonths {
            get {
                return ResourceManager.GetString("Forms_Editor_Date_PreselectedValue_OffsetMonths", resourceCulture);
            }
        }

        public static string Forms_Editor_Date_PreselectedValue_Today {
            get {
                return ResourceManager.GetString("Forms_Editor_Date_PreselectedValue_Today", resourceCulture);
            }
        }

        public static string Forms_Editor_DeleteChoice {
            get {
                return ResourceManager.GetString("Forms_Editor_DeleteChoice", resourceCulture);
            }
        }

        public static string Forms_Editor_DeleteElement {
            get {
                return ResourceManager.GetString("Forms_Editor_DeleteElement", resourceCulture);
            }
        }

        public static string Forms_Editor_DeleteGroup {
            get {
                return ResourceManager.GetString("Forms_Editor_DeleteGroup", resourceCulture);
            }
        }

        public static string Forms_Editor_Description {
            get {
                return ResourceManager.GetString("Forms_Editor_Description", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_Choice {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_Choice", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_Choice_Prefix {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_Choice_Prefix", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_Date {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_Date", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_Date_Prefix {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_Date_Prefix", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_Group {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_Group", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_Info {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_Info", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_Text {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_Text", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_Text_Prefix {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_Text_Prefix", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_YesNo {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_YesNo", resourceCulture);
            }
        }

        public static string Forms_Editor_Elements_YesNo_Prefix {
            get {
                return ResourceManager.GetString("Forms_Editor_Elements_YesNo_Prefix", resourceCulture);
            }
        }

        public static string Forms_Editor_ElementSettings {
            get {
                return ResourceManager.GetString("Forms_Editor_ElementSettings", resourceCulture);
            }
        }

        public static string Forms_Editor_Groups_AtLeastOneElement {
            get {
                return ResourceManager.GetString("Forms_Editor_Groups_AtLeastOneElement", resourceCulture);
            }
        }

        public static string Forms_Editor_Groups_Title {
            get {
                return ResourceManager.GetString("Forms_Editor_Groups_Title", resourceCulture);
            }
        }

        public static string Forms_Editor_Id {
            get {
                return ResourceManager.GetString("Forms_Editor_Id", resourceCulture);
            }
        }

        public static string Forms_Editor_Id_Character {
            get {
                return ResourceManager.GetString("Forms_Editor_Id_Character", resourceCulture);
            }
        }

        public static string Forms_Editor_Id_Unique {
            get {
                return ResourceManager.GetString("Forms_Editor_Id_Unique", resourceCulture);
            }
        }

        public static string Forms_Editor_Label {
            get {
                return ResourceManager.GetString("Forms_Editor_Label", resourceCulture);
            }
        }

        public static string Forms_Editor_Multiline {
            get {
                return ResourceManager.GetString("Forms_Editor_Multiline", resourceCulture);
            }
        }

        public static string Forms_Editor_NotTranslated {
            get {
                return ResourceManager.GetString("Forms_Editor_NotTranslated", resourceCulture);
            }
        }

        public static string Forms_Editor_Preview {
            get {
                return ResourceManager.GetString("Forms_Editor_Preview", resourceCulture);
            }
        }

        public static string Forms_Editor_Required {
            get {
                return ResourceManager.GetString("Forms_Editor_Required", resourceCulture);
            }
        }

        public static string Forms_Editor_Save {
            get {
                return ResourceManager.GetString("Forms_Editor_Save", resourceCulture);
            }
        }

        public static string Forms_Editor_Text {
            get {
                return ResourceManager.GetString("Forms_Editor_Text", resourceCulture);
            }
        }

        public static string Forms_Editor_Title {
            get {
                return ResourceManager.GetString("Forms_Editor_Title", resourceCulture);
            }
        }

        public static string Forms_Editor_TranslateableTextError {
            get {
                return ResourceManager.GetString("Forms_Editor_TranslateableTextError", resourceCulture);
            }
        }

        public static string Forms_Editor_TranslateableTextError_NotOnlyWhiteSpaces {
            get {
                return ResourceManager.GetString("Forms_Editor_TranslateableTextError_NotOnlyWhiteSpaces", resourceCulture);
            }
        }

        public static string Forms_Editor_UILanguage {
            get {
                return ResourceManager.GetString("Forms_Editor_UILanguage", resourceCulture);
            }
        }

        public static string Forms_Editor_ValidationMessage {
            get {
                return ResourceManager.GetString("Forms_Editor_ValidationMessage", resourceCulture);
            }
        }

        public static string Forms_Editor_Value {
            get {
                return ResourceManager.GetString("Forms_Editor_Value", resourceCulture);
            }
        }

        public static string Forms_Editor_ValueAndText {
            get {
                return ResourceManager.GetString("Forms_Editor_ValueAndText", resourceCulture);
            }
        }

        public static string Forms_Editor_YesAndNo_NoRequiredValue {
            get {
                return ResourceManager.GetString("Forms_Editor_YesAndNo_NoRequiredValue", resourceCulture);
            }
        }

        public static string Forms_Editor_YesAndNo_RequireNo {
            get {
                return ResourceManager.GetString("Forms_Editor_YesAndNo_RequireNo", resourceCulture);
            }
        }

        public static string Forms_Editor_YesAndNo_RequireYes {
            get {
                return ResourceManager.GetString("Forms_Editor_YesAndNo_RequireYes", resourceCulture);
            }
        }

        public static string Forms_Editor_YesAndNo_ValueRequirement {
            get {
                return ResourceManager.GetString("Forms_Editor_YesAndNo_ValueRequirement", resourceCulture);
            }
        }

        public static string GenericDMS_ModuleDescription {
            get {
                return ResourceManager.GetString("GenericDMS_ModuleDescription", resourceCulture);
            }
        }

        public static string GenericDMS_ModuleDisplayName {
            get {
                return ResourceManager.GetString("GenericDMS_ModuleDisplayName", resourceCulture);
            }
        }
    }
}
