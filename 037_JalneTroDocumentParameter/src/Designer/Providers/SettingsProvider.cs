/*
 * Holds one shared, observable designer setting: the private constructor and static Instance give
 * a single SettingsProvider, and ShowGridLines raises PropertyChanged only when its value really
 * changes, so bound views refresh without repeat notices.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalneTro.DocumentParameter.Designer.Providers
{
    public sealed class SettingsProvider : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setter's bare call reports
        /// "ShowGridLines".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        private SettingsProvider()
        {
        }
        
        public static SettingsProvider Instance { get; } = new SettingsProvider();

        private bool showGridLines;

        public bool ShowGridLines
        {
            get => this.showGridLines;
            set
            {
                if (value != this.showGridLines)
                {
                    this.showGridLines = value;
                    this.NotifyPropertyChanged();
                }
            }
        }
    }
}
