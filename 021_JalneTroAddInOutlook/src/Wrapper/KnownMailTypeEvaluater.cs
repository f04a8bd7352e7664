using NetOffice.OutlookApi;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    /// <summary>
    /// Tells what kind of mail an item is when its window opens.
    /// </summary>
    internal static class KnownMailTypeEvaluater
    {
        /// <summary>
        /// Length of the conversation index of a new thread (22 bytes as hex); each answer in the
        /// thread appends a block to it.
        /// </summary>
        private const int ThreadHeaderLength = 44;

        /// <summary>
        /// A mail that is stored without pending changes is a saved mail. Otherwise an item that
        /// carries on a thread is a reply, or a forward when it starts without recipients; any
        /// other item is a new mail.
        /// </summary>
        public static KnownMailTypes FromMailItem(MailItem mailItem)
        {
            if (mailItem.Saved)
            {
                return KnownMailTypes.SavedMail;
            }

            if ((mailItem.ConversationIndex ?? string.Empty).Length > ThreadHeaderLength)
            {
                return mailItem.Recipients.Count > 0 ? KnownMailTypes.ReplyMail : KnownMailTypes.ForwardMail;
            }

            return KnownMailTypes.NewMail;
        }
    }
}
