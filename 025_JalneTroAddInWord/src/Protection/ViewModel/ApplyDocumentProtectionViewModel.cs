namespace JalneTro.AddIn.Word.Protection.ViewModel
{
    /// <summary>
    /// Holds the password typed into the document protection dialog.
    /// </summary>
    public class ApplyDocumentProtectionViewModel
    {
        private string password;

        public void SetPassword(string value)
        {
            password = value;
        }

        public string GetPassword()
        {
            return password;
        }
    }
}
