/*
 * Offers the specific cultures not already in use, sorted by display name, for a language picker.
 * Setting UsedLanguages rebuilds the filtered list and notifies bindings, and ActualList builds
 * the list on its first read.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class ChooseLanguageViewModel : NotificationObject
    {
        private CultureInfo selectedLanguage;
        private IEnumerable<CultureInfo> usedLanguages;

        /// <summary>
        /// Filled once per instance, when it is constructed.
        /// </summary>
        private CultureInfo[] allLanguages = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
        private List<CultureInfo> actualList;

        public CultureInfo SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                selectedLanguage = value;
                RaisePropertyChanged(()=> this.SelectedLanguage);
            }
        }

        public IEnumerable<CultureInfo> UsedLanguages
        {
            get { return usedLanguages; }
            set
            {
                usedLanguages = value;
                RaisePropertyChanged(() => this.UsedLanguages);
                RecreateActualList();
            }
        }

        private void RecreateActualList()
        {
            // Starts from every specific culture, removes those in usedLanguages, orders the rest
            // by DisplayName and then raises a change for ActualList. usedLanguages has to be set
            // before this runs, because the filter calls Contains on it.
            actualList = new List<CultureInfo>(allLanguages);
            actualList.RemoveAll(c => this.usedLanguages.Contains(c));
            actualList = new List<CultureInfo>(actualList.OrderBy(c => c.DisplayName));
            RaisePropertyChanged(() => this.ActualList);
        }


        public IEnumerable<CultureInfo> ActualList
        {

            get
            {
                if (actualList == null)
                {
                    RecreateActualList();
                }
                return actualList;

            }
        }

    }
}
