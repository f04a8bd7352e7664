namespace JalneTro.OutputManagement.Mail.Resources {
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

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("JalneTro.OutputManagement.Mail.Resources.Resources", typeof(Resources).Assembly);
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

        public static string AllFiles => ResourceManager.GetString("AllFiles", resourceCulture);

        public static string AttachmentTypeAttachment => ResourceManager.GetString("AttachmentTypeAttachment", resourceCulture);

        public static string AttachmentTypeLink => ResourceManager.GetString("AttachmentTypeLink", resourceCulture);

        public static string ButtonCancel => ResourceManager.GetString("ButtonCancel", resourceCulture);

        public static string CreateDocument => ResourceManager.GetString("CreateDocument", resourceCulture);

        public static string Description => ResourceManager.GetString("Description", resourceCulture);

        public static string DisplayName => ResourceManager.GetString("DisplayName", resourceCulture);

        public static string FileTypePdf => ResourceManager.GetString("FileTypePdf", resourceCulture);

        public static string FileTypeWord => ResourceManager.GetString("FileTypeWord", resourceCulture);

        public static string FileTypeXps => ResourceManager.GetString("FileTypeXps", resourceCulture);

        public static string GenerateErrorCaption => ResourceManager.GetString("GenerateErrorCaption", resourceCulture);

        public static string GenerateErrorMessage => ResourceManager.GetString("GenerateErrorMessage", resourceCulture);

        public static string InvalidFilenameOfLinkedAttachment => ResourceManager.GetString("InvalidFilenameOfLinkedAttachment", resourceCulture);

        public static string LabelAttachmentType => ResourceManager.GetString("LabelAttachmentType", resourceCulture);

        public static string LabelFileName => ResourceManager.GetString("LabelFileName", resourceCulture);

        public static string LabelFileType => ResourceManager.GetString("LabelFileType", resourceCulture);

        public static string LabelMailTemplate => ResourceManager.GetString("LabelMailTemplate", resourceCulture);

        public static string OptionCampaign => ResourceManager.GetString("OptionCampaign", resourceCulture);

        public static string OptionDraft => ResourceManager.GetString("OptionDraft", resourceCulture);

        public static string OptionFax => ResourceManager.GetString("OptionFax", resourceCulture);

        public static string OptionLogo => ResourceManager.GetString("OptionLogo", resourceCulture);

        public static string OptionVectorSignature => ResourceManager.GetString("OptionVectorSignature", resourceCulture);

        public static string SendFailureCaption => ResourceManager.GetString("SendFailureCaption", resourceCulture);

        public static string SendFailureText => ResourceManager.GetString("SendFailureText", resourceCulture);

        public static string StartMailApplication => ResourceManager.GetString("StartMailApplication", resourceCulture);
    }
}
