namespace JalneTro.OutputManagement.Mail.ViewModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// How the document goes with the mail: attached, or as a link to the saved file. The
    /// configuration names it by its type name.
    /// </summary>
    public class AttachmentItem
    {
        public static readonly Guid AttachmentType = new Guid("0F7B3C91-6E24-4A58-9D1C-52B8E7A4F063");

        public static readonly Guid LinkType = new Guid("A4D26E85-1B9F-4C73-8E40-9C5F3B12D7E6");

        public static readonly IList<AttachmentItem> Types = new List<AttachmentItem>
        {
            new AttachmentItem(AttachmentType, "Attachment", Resources.Resources.AttachmentTypeAttachment),
            new AttachmentItem(LinkType, "Link", Resources.Resources.AttachmentTypeLink)
        };

        public AttachmentItem(Guid id, string typeName, string displayName)
        {
            this.Id = id.ToString();
            this.TypeName = typeName;
            this.DisplayName = displayName;
        }

        public string Id { get; }

        public string TypeName { get; }

        public string DisplayName { get; }
    }
}
