namespace JalneTro.AddIn.Outlook.Wrapper
{
    /// <summary>
    /// The wrapper of a regular mail: formatting, signature and design on one mail context.
    /// </summary>
    internal class MailItemWrapper : FormatMailItemWrapper
    {
        public MailItemWrapper(IMailItemContext context)
            : base(context)
        {
        }
    }
}
