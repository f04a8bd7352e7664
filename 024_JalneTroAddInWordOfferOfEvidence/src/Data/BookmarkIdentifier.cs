/*
 * Holds a Guid and a start/end index pair with change notification, and derives a bookmark name
 * string from the Guid.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    public class BookmarkIdentifier : NotificationObject
    {
        private Guid id;
        private int startIndex;
        private int endIndex;

        public Guid ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                base.RaisePropertyChanged(() => ID);
                // BookmarkID has no field of its own and is computed from id, so its change must
                // be announced here whenever ID is set.
                base.RaisePropertyChanged(() => BookmarkID);
            }
        }

        public string BookmarkID
        {
            get
            {
                // Uses the default Guid format, adds a leading underscore and turns each hyphen
                // into an underscore, e.g. 0a1b2c3d-0000-... becomes _0a1b2c3d_0000_...
                return "_" + id.ToString().Replace("-", "_");
            }
        }

        public int StartIndex
        {
            get
            {
                return startIndex;
            }
            set
            {
                startIndex = value;
                base.RaisePropertyChanged(() => StartIndex);
            }
        }

        public int EndIndex
        {
            get
            {
                return endIndex;
            }
            set
            {
                endIndex = value;
                base.RaisePropertyChanged(() => EndIndex);
            }
        }
    }
}
