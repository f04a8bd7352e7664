/*
 * A two-page wizard dialog: page 0 is a start screen and page 1 lets the user pick organization
 * units for a profile. ViewIndex decides which panel and which navigation buttons are visible, and
 * Back and Next step it by one. Finish closes the dialog with a true result and raises Finished,
 * but only once the unit selection is valid or marked impossible. FirstRun and ProfileName are
 * read in the Loaded handler, so they must be set before the window is shown, and closing hides
 * the window instead of closing it.
 */
namespace JalneTro.Shell.Views
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using JalneTro.Core;
    using JalneTro.Organization.Views;

    [Export]
    public partial class InitialConfigurationAssistantWindow
    {
        private int viewIndex;

        public event EventHandler Finished;

        /// <summary>
        /// Determines which panel is visible.
        /// </summary>
        public int ViewIndex
        {
            get => this.viewIndex;

            // Each set resets all visibility first; any value other than 0 or 1 leaves both panels
            // hidden with Back, Next and Cancel shown.
            set
            {
                // first, hide everything
                this.StartScreen.Visibility = Visibility.Hidden;
                this.OrganizationUnitsPanel.Visibility = Visibility.Hidden;

                this.btnBack.Visibility = Visibility.Visible;
                this.btnNext.Visibility = Visibility.Visible;
                this.btnFinish.Visibility = Visibility.Hidden;
                this.btnCancel.Visibility = Visibility.Visible;

                this.viewIndex = value;
                switch (this.viewIndex)
                {
                    case 0:
                        this.StartScreen.Visibility = Visibility.Visible;
                        this.btnBack.Visibility = Visibility.Hidden;
                        break;
                    case 1:
                        this.OrganizationUnitsPanel.Visibility = Visibility.Visible;
                        this.btnNext.Visibility = Visibility.Hidden;
                        this.btnFinish.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        public bool FirstRun { get; set; }

        public string ProfileName { get; set; }

        [ImportingConstructor]
        public InitialConfigurationAssistantWindow()
        {
            this.InitializeComponent();
            // Starts on the organization page; Window_Loaded moves to the start page only on first
            // run.
            this.ViewIndex = 1;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closing is always cancelled and the window is hidden instead, so the same instance
            // can be shown again.
            e.Cancel = true;
            this.Hide();
        }

        #region event handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.FirstRun)
            {
                this.ViewIndex = 0;
            }

            if (this.OrganizationUnits.IsImpossible)
            {
                // Appends to the text already in place instead of replacing it.
                this.AssignOrganizationUnitToProfile.Text += string.Format(JalneTro.Core.Resources.AssignOrganizationUnitImpossible, this.ProfileName);
            }
            else
            {
                this.AssignOrganizationUnitToProfile.Text = string.Format(JalneTro.Core.Resources.AssignOrganizationUnitToProfile, this.ProfileName);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // There is no bounds check here: the setter hides Back on page 0 and Next on page 1,
            // so the buttons only move between 0 and 1.
            this.ViewIndex--;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.ViewIndex++;
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            this.Finish();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog; the
            // close it triggers goes through OnClosing.
            this.DialogResult = false;
        }

        private void OrganizationUnits_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.Finish();
        }

        private void OrganizationUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // validate
            this.btnFinish.IsEnabled = this.OrganizationUnits.IsValid || this.OrganizationUnits.IsImpossible;
        }

        #endregion

        private void Finish()
        {
            // Repeats the rule behind the Finish button's enabled state, because a double-click
            // reaches here without that button.
            if (this.OrganizationUnits.IsValid || this.OrganizationUnits.IsImpossible)
            {
                this.DialogResult = true;

                // Finished is raised after DialogResult has been set.
                this.Finished?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
