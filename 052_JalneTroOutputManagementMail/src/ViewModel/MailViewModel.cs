namespace JalneTro.OutputManagement.Mail.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Xml.Linq;
    using JalneTro.Core.DialogService;
    using JalneTro.Core.Repository;
    using JalneTro.OutputManagement.Mail.View;
    using JalneTro.Shared.DocumentFunction;

    /// <summary>
    /// The mail dialog: file type, attachment or link, mail template, file name and the shape
    /// switches. The module fills it from the configuration before it is shown.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MailViewModel : IDialogViewModel
    {
        private readonly IRepositoryProxy repositoryProxy;
        private IDocumentFunctionArgs arguments;

        [ImportingConstructor]
        public MailViewModel([Import] IDialogService dialogService, [Import] IRepositoryProxy repositoryProxy)
        {
            this.repositoryProxy = repositoryProxy;
            dialogService.RegisterView<MailDialog, MailViewModel>();
        }

        /// <summary>
        /// Setting them loads the mail templates of the document's profile and language.
        /// </summary>
        public IDocumentFunctionArgs Arguments
        {
            get { return this.arguments; }
            set
            {
                this.arguments = value;
                this.MailTemplates = this.repositoryProxy.GetCurrentMailTemplates(value.Profile.ProfileId, value.DocumentLanguageId)
                    .Select(t => new MailTemplateItem(t.TemplateId.ToString(), t.GetName(value.UILanguageId)))
                    .ToList();
            }
        }

        /// <summary>
        /// The document as Flat OPC; bindings of the configuration are read from it.
        /// </summary>
        public XDocument Xml { get; set; }

        public XElement RecipientGroup { get; set; }

        public IList<FileTypeItem> FileTypes => FileTypeItem.Types;

        public FileTypeItem SelectedFileType { get; set; }

        public IList<AttachmentItem> AttachmentTypes => AttachmentItem.Types;

        public AttachmentItem SelectedAttachmentType { get; set; }

        public IList<MailTemplateItem> MailTemplates { get; private set; } = new List<MailTemplateItem>();

        public MailTemplateItem SelectedMailTemplate { get; set; }

        public string FileName { get; set; }

        public bool IsLogoOn { get; set; }

        public bool IsLogoOnEnabled { get; set; }

        public bool IsDraftMode { get; set; }

        public bool IsDraftModeEnabled { get; set; }

        public bool IsStamp { get; set; }

        public bool IsStampEnabled { get; set; }

        public bool IsVectorSignature { get; set; }

        public bool IsVectorSignatureEnabled { get; set; }

        public bool IsCampaign { get; set; }

        public bool IsCampaignEnabled { get; set; }

        /// <summary>
        /// True when the user chose to send; anything else counts as cancelled.
        /// </summary>
        public bool? DialogResult { get; set; }

        /// <summary>
        /// The attachment's file name from the recipient group's configuration, for the selected
        /// types and the document's state.
        /// </summary>
        public string ExtractFileName()
        {
            return MailModule.ExtractFileName(
                this.SelectedAttachmentType,
                this.SelectedFileType.FileExtension,
                this.RecipientGroup,
                this.Arguments.IsFileSaved,
                this.Arguments.FileName,
                this.Arguments.DocumentLanguageId,
                this.IsDraftMode,
                this.Xml);
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }
    }
}
