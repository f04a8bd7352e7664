namespace JalneTro.OutputManagement.Mail.ViewModel
{
    /// <summary>
    /// A mail template the mail is made from; the id is its published template id.
    /// </summary>
    public class MailTemplateItem
    {
        public MailTemplateItem(string id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public string Id { get; }

        public string Name { get; }
    }
}
