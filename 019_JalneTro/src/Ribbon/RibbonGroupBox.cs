/*
 * Base for the ribbon group boxes that holds the header, visibility and enabled state. It raises
 * Prism's PropertyChanged for a property only when the new value differs from the stored one, so
 * assigning an unchanged value is silent.
 */
using System.Windows;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Extensions;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonGroupBox : NotificationObject, IRibbonGroupBox
    {
        private string header;
        private Visibility visibility;
        private bool isEnabled;

        /// <summary>
        /// The visibility field already defaults to Visibility.Visible, the enum's zero value, so
        /// this first assignment hits the equality check and raises nothing. isEnabled defaults to
        /// false, so setting it to true stores the value and raises a notification.
        /// </summary>
        public RibbonGroupBox()
        {
            this.Visibility = System.Windows.Visibility.Visible;
            this.IsEnabled = true;
        }

        public string Header
        {
            get { return this.header; }
            set
            {
                if (this.header == value)
                {
                    return;
                }

                this.header = value;
                this.RaisePropertyChanged(() => this.Header);
            }
        }

        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }

            set
            {
                if (this.visibility == value)
                {
                    return;
                }

                this.visibility = value;
                this.RaisePropertyChanged(() => this.Visibility);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                if (this.isEnabled == value)
                {
                    return;
                }

                this.isEnabled = value;
                this.RaisePropertyChanged(() => this.IsEnabled);
            }
        }
    }
}
