namespace JalneTro.OutputManagement.Mail.ViewModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A file type the document can be mailed as; the configuration names it by its extension.
    /// </summary>
    public class FileTypeItem
    {
        public static readonly Guid WordType = new Guid("3C5A6F0E-2D7B-4B8E-9A51-0E4F6D2C7B10");

        public static readonly Guid XpsType = new Guid("8E1D4B62-5C3A-4F97-B0D8-7A2E9C6F1D34");

        public static readonly IList<FileTypeItem> Types = new List<FileTypeItem>
        {
            new FileTypeItem(new Guid("5B9C2E47-7A1F-4D36-8C05-3F6E1A9B2D58"), ".pdf", Resources.Resources.FileTypePdf),
            new FileTypeItem(WordType, ".docx", Resources.Resources.FileTypeWord),
            new FileTypeItem(XpsType, ".xps", Resources.Resources.FileTypeXps)
        };

        public FileTypeItem(Guid id, string fileExtension, string displayName)
        {
            this.Id = id.ToString();
            this.FileExtension = fileExtension;
            this.DisplayName = displayName;
        }

        public string Id { get; }

        public string FileExtension { get; }

        public string DisplayName { get; }
    }
}
