/*
 * Exposes two column-visibility flags whose values live in the shared UserSettings object of
 * JalneTroSettingsProvider rather than in this instance, so every Appearance reads and writes the
 * same state.
 */
using System;
using JalneTro.Core.Settings;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    public class Appearance : NotificationObject
    {
        public bool IsDateColumnVisible
        {
            get => JalneTroSettingsProvider<UserSettings>.Settings.IsDateColumnVisible;
            set
            {
                // Every assignment, even of an unchanged value, stores the flag, calls
                // SaveSettings and only then raises PropertyChanged; IsNotesColumnVisible follows
                // the same steps.
                JalneTroSettingsProvider<UserSettings>.Settings.IsDateColumnVisible = value;
                JalneTroSettingsProvider<UserSettings>.SaveSettings();
                RaisePropertyChanged(() => IsDateColumnVisible);
            }
        }
        
        public bool IsNotesColumnVisible
        {
            get => JalneTroSettingsProvider<UserSettings>.Settings.IsNotesColumnVisible;
            set
            {
                JalneTroSettingsProvider<UserSettings>.Settings.IsNotesColumnVisible = value;
                JalneTroSettingsProvider<UserSettings>.SaveSettings();
                RaisePropertyChanged(() => IsNotesColumnVisible);
            }
        }
    }
}
