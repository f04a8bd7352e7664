/*
 * Wraps the two WPF message boxes the add-in shows: a Yes/No/Cancel save-changes prompt whose
 * result is returned, and an informational range-collision notice.
 */
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using System.Windows;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
   internal static class MessageBoxProvider
   {
      internal static MessageBoxResult SaveChanges(string title)
      {
         return MessageBox.Show(Resources.SaveChanges, title, MessageBoxButton.YesNoCancel);
      }

      internal static void ShowRangeCollision()
      {
         MessageBox.Show(Resources.RangeCollision, Resources.Insert, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
   }
}
