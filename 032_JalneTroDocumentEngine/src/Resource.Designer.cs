namespace JalneTro.DocumentEngine {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalneTro.DocumentEngine.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static global::System.Drawing.Bitmap AddressCoverTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("AddressCoverTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap AddressCoverTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("AddressCoverTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap AddressCoverTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("AddressCoverTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap CampaignTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("CampaignTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap CampaignTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("CampaignTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap CampaignTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("CampaignTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap DisclaimerTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("DisclaimerTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap DisclaimerTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("DisclaimerTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap DisclaimerTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("DisclaimerTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static byte[] Exceltemplate {
            get {
                object obj = ResourceManager.GetObject("Exceltemplate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string ExcelTemplateTitle {
            get {
                return ResourceManager.GetString("ExcelTemplateTitle", resourceCulture);
            }
        }
        
        public static string ExternalApplicationsTitle {
            get {
                return ResourceManager.GetString("ExternalApplicationsTitle", resourceCulture);
            }
        }
        
        public static string ExternalDistributionTemplateTitle {
            get {
                return ResourceManager.GetString("ExternalDistributionTemplateTitle", resourceCulture);
            }
        }
        
        public static string ExternalTemplateTitle {
            get {
                return ResourceManager.GetString("ExternalTemplateTitle", resourceCulture);
            }
        }
        
        public static global::System.Drawing.Bitmap FormatTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("FormatTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap FormatTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("FormatTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap FormatTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("FormatTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap LabelTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("LabelTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap LabelTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("LabelTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap LabelTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("LabelTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static byte[] NormalStyle {
            get {
                object obj = ResourceManager.GetObject("NormalStyle", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string OutlookCampaignTemplateTitle {
            get {
                return ResourceManager.GetString("OutlookCampaignTemplateTitle", resourceCulture);
            }
        }
        
        public static string OutlookDisclaimerTemplateTitle {
            get {
                return ResourceManager.GetString("OutlookDisclaimerTemplateTitle", resourceCulture);
            }
        }
        
        public static string OutlookMessageTemplateTitle {
            get {
                return ResourceManager.GetString("OutlookMessageTemplateTitle", resourceCulture);
            }
        }
        
        public static string OutlookSignatureTemplateTitle {
            get {
                return ResourceManager.GetString("OutlookSignatureTemplateTitle", resourceCulture);
            }
        }
        
        public static string OutlookThemeTemplateTitle {
            get {
                return ResourceManager.GetString("OutlookThemeTemplateTitle", resourceCulture);
            }
        }
        
        public static string PowerPointTemplateTitle {
            get {
                return ResourceManager.GetString("PowerPointTemplateTitle", resourceCulture);
            }
        }
        
        public static byte[] Powertemplate {
            get {
                object obj = ResourceManager.GetObject("Powertemplate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap SignatureTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("SignatureTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap SignatureTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("SignatureTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap SignatureTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("SignatureTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StateInProgress16 {
            get {
                object obj = ResourceManager.GetObject("StateInProgress16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StateInProgress32 {
            get {
                object obj = ResourceManager.GetObject("StateInProgress32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StateInProgress64 {
            get {
                object obj = ResourceManager.GetObject("StateInProgress64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StateReadyForExamination16 {
            get {
                object obj = ResourceManager.GetObject("StateReadyForExamination16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StateReadyForExamination32 {
            get {
                object obj = ResourceManager.GetObject("StateReadyForExamination32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StateReadyForExamination64 {
            get {
                object obj = ResourceManager.GetObject("StateReadyForExamination64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StyleTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("StyleTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StyleTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("StyleTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap StyleTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("StyleTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap SubDocumentsMarker16 {
            get {
                object obj = ResourceManager.GetObject("SubDocumentsMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap SubDocumentsMarker32 {
            get {
                object obj = ResourceManager.GetObject("SubDocumentsMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap SubDocumentsMarker64 {
            get {
                object obj = ResourceManager.GetObject("SubDocumentsMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap ThemeTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("ThemeTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap ThemeTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("ThemeTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap ThemeTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("ThemeTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap VirtualTemplateMarker16 {
            get {
                object obj = ResourceManager.GetObject("VirtualTemplateMarker16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap VirtualTemplateMarker32 {
            get {
                object obj = ResourceManager.GetObject("VirtualTemplateMarker32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap VirtualTemplateMarker64 {
            get {
                object obj = ResourceManager.GetObject("VirtualTemplateMarker64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string VmlDrawingNodeData {
            get {
                return ResourceManager.GetString("VmlDrawingNodeData", resourceCulture);
            }
        }
        
        public static string VmlShapeNodeData {
            get {
                return ResourceManager.GetString("VmlShapeNodeData", resourceCulture);
            }
        }
        
        public static string VmlShapeStyleAttributeData {
            get {
                return ResourceManager.GetString("VmlShapeStyleAttributeData", resourceCulture);
            }
        }

        public static string WordAddressCoverTemplateTitle {
            get {
                return ResourceManager.GetString("WordAddressCoverTemplateTitle", resourceCulture);
            }
        }
        
        public static string WordCampaignTemplateTitle {
            get {
                return ResourceManager.GetString("WordCampaignTemplateTitle", resourceCulture);
            }
        }
        
        public static string WordLabelTemplateTitle {
            get {
                return ResourceManager.GetString("WordLabelTemplateTitle", resourceCulture);
            }
        }
        
        public static string WordLayoutTemplateTitle {
            get {
                return ResourceManager.GetString("WordLayoutTemplateTitle", resourceCulture);
            }
        }
        
        public static string WordStyleTemplateTitle {
            get {
                return ResourceManager.GetString("WordStyleTemplateTitle", resourceCulture);
            }
        }
        
        public static byte[] WordTemplate {
            get {
                object obj = ResourceManager.GetObject("WordTemplate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string WordTemplateTitle {
            get {
                return ResourceManager.GetString("WordTemplateTitle", resourceCulture);
            }
        }
        
        public static byte[] WordTheme {
            get {
                object obj = ResourceManager.GetObject("WordTheme", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string WordThemeTemplateTitle {
            get {
                return ResourceManager.GetString("WordThemeTemplateTitle", resourceCulture);
            }
        }
        
        public static string WordVirtualTemplateTitle {
            get {
                return ResourceManager.GetString("WordVirtualTemplateTitle", resourceCulture);
            }
        }
    }
}
