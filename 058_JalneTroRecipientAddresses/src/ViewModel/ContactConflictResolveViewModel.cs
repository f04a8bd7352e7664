/*
 * Wraps contact conflicts in view models for binding and reports whether none of them is still
 * None or NeedsDecision. The constructor builds the collection once, and ConflictsResolved is
 * computed from the current collection on each read.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Shared.Contact;

namespace JalneTro.RecipientAddresses.ViewModel
{
  public class ContactConflictResolveViewModel : NotificationObject
  {
    private ObservableCollection<ContactConflictViewModel> _contactConflicts;
    public ObservableCollection<ContactConflictViewModel> ContactConflicts
    {
      get { return _contactConflicts;}
      set
      {
        if (Equals(value, _contactConflicts)) return;
        _contactConflicts = value;
        RaisePropertyChanged(()=>ContactConflicts);
      }
    }

    /// <summary>
    /// True only if no conflict is None or NeedsDecision. An empty list counts as resolved. Throws
    /// if ContactConflicts is null.
    /// </summary>
    public bool ConflictsResolved { get {
      return !ContactConflicts.Any(t => t.Resolution == ConflictResolutionEnum.None
                                        || t.Resolution == ConflictResolutionEnum.NeedsDecision);
    } }

    public ContactConflictResolveViewModel(IEnumerable<ContactConflict> contactConflicts)
    {
      // Select is lazy. The ObservableCollection constructor enumerates it once, so each conflict
      // view model is created here.
      var conflicts = contactConflicts.Select(x => new ContactConflictViewModel(x));
      ContactConflicts = new ObservableCollection<ContactConflictViewModel>(conflicts);
    }
  }
}
