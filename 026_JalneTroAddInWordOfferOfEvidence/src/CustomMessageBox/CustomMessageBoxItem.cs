/*
 * Empty abstract base that lets text and check box items share one Items collection.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Diagnostics.CodeAnalysis;

namespace JalneTro.AddIn.Word.OfferOfEvidence.CustomMessageBox
{
    [ExcludeFromCodeCoverage]
    public abstract class CustomMessageBoxItem : NotificationObject
    {
    }
}
