namespace JalneTro.Shell.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    using JalneTro.Shared.Helper;

    public partial class InitialConfigurationAssistantStartPage : UserControl
    {
        public InitialConfigurationAssistantStartPage()
        {
            this.InitializeComponent();

            // The mail edition of the feature set shows its own start image; both images are
            // loaded as resources from the JalneTro assembly.
            this.Icon.Source = FeaturesHelper.IsJalneTroMail()
                ? new BitmapImage(new Uri(@"/JalneTro;component/Images/ConfigurationAssistantStartMail.png", UriKind.Relative))
                : new BitmapImage(new Uri(@"/JalneTro;component/Images/ConfigurationAssistantStart.png", UriKind.Relative));
        }
    }
}
