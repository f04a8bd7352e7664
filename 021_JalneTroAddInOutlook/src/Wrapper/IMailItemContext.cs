/*
 * Lists the mail kinds a context can be classified as and the contract for a mail context. The
 * contract covers its MailItem, the hosting view and that view's Word editor, activation and
 * disposal of the view, and lifecycle events. The signature handler reads MailItem and WordEditor
 * from it.
 */
using System;
using NetOffice;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.WordApi;
using JalneTro.AddIn.Outlook.Class;
using JalneTro.Shared.Helper;


namespace JalneTro.AddIn.Outlook.Wrapper
{
    public enum KnownMailTypes
    {
        Unkown = 0,

        SavedMail = 1,

        ReplyMail = 2,

        ForwardMail = 3,

        NewMail = 4
    }

    interface IMailItemContext
    {
        MailItem MailItem { get; }
        KnownMailTypes MailType { get; set; }

        COMObject View { get; }

        void ActivateView();

        event EventHandler Loaded;

        event EventHandler Activated;

        event EventHandler Deactivated;

        event EventHandler Close;

        object WordEditor { get; }

        void DisposeView();
    }
}
