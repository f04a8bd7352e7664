/*
 * Shows a MEF-created print window whose PrintViewModel is injected through the ViewModel property
 * and becomes the DataContext. When Window_Loaded runs, it hands the window to the view model,
 * subscribes to SectionsChanged and builds one TrayControl row per section with AdjustUi. Tray
 * edits flow back through each control's TrayChanged event into the view model's SelectedTrays and
 * SelectedFirstTrays lists. Closing only hides the window, so the same instance can be shown
 * again.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalneTro.OutputManagement.Print.ViewModel;

namespace JalneTro.OutputManagement.Print.View
{
    /// <summary>
    /// Interaktionslogik für PrintDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PrintDialog : Window
    {
        public PrintDialog()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        [Import]
        public PrintViewModel ViewModel
        {
            get
            {
                return DataContext as PrintViewModel;
            }
            set
            {
                DataContext = value;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Cancelling the close and hiding keeps the window and its handlers alive for later
            // reuse.
            e.Cancel = true;
            Hide();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.Dialog = this;
            ViewModel.SectionsChanged += ViewModel_SectionsChanged;
            AdjustUi();
        }

        private void ViewModel_SectionsChanged(object sender, EventArgs e)
        {
            AdjustUi();
        }

        private void AdjustUi()
        {
            // The grid's first two rows are fixed, so any further rows are tray rows; with three
            // trays shown, Count is 5 and rows 2 to 4 are removed.
            var existingtrays = grdPrinter.RowDefinitions.Count - 2;
            var newtrays = ViewModel.SelectedTrays.Count;
            if (existingtrays > 0)
            {
                grdPrinter.RowDefinitions.RemoveRange(2, existingtrays);
                // The loop runs backwards so that removing a child does not shift the indexes
                // still to be visited.
                for (int i = grdPrinter.Children.Count - 1; i >= 0; --i)
                {
                    if (grdPrinter.Children[i] is TrayControl)
                        grdPrinter.Children.Remove(grdPrinter.Children[i]);
                }
            }
            for (int i = 0; i < newtrays; ++i)
            {
                // FirstPageChecked is true only when the first-page tray is a different object
                // from the section's tray. The control is collapsed while the automatic radio
                // button is checked.
                var uc = new TrayControl
                {
                    ViewModel = new TrayControlViewModel(),
                    Id = i+1,                  
                    DisplayName = ViewModel.SectionNames[i],
                    Trays = ViewModel.Trays,
                    SelectedTray = ViewModel.SelectedTrays[i],
                    SelectedFirstTray = ViewModel.SelectedFirstTrays[i],
                    FirstPageChecked = (object)ViewModel.SelectedTrays[i] != (object)ViewModel.SelectedFirstTrays[i],
                    Visibility = rbAutomatic.IsChecked == true ? Visibility.Collapsed : Visibility.Visible
                };
                uc.ViewModel.TrayChanged += ViewModel_TrayChanged;
                grdPrinter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Id is i + 1, so the first tray lands in row 2, just below the fixed rows.
                Grid.SetRow(uc, uc.Id + 1);
                Grid.SetColumn(uc, 0);
                Grid.SetColumnSpan(uc, 2);
                grdPrinter.Children.Add(uc);
            }
        }

        private void ViewModel_TrayChanged(object sender, EventArgs e)
        {
            var tvm = sender as TrayControlViewModel;
            if (tvm != null)
            {
                // Id - 1 maps the 1-based tray id back to its section index in both lists.
                ViewModel.SelectedTrays[tvm.Id - 1] = tvm.SelectedTray;
                ViewModel.SelectedFirstTrays[tvm.Id - 1] = tvm.SelectedFirstTray;
            }
        }
        
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Checked events can fire before the ViewModel is assigned, and AdjustUi needs it.
            if (ViewModel != null)
            {
                AdjustUi();
            }
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Hides the dialog (see OnClosing); the bound OkCommand then writes the choices.
            Close();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Briefly setting Topmost to true and then restoring the old value brings the window
            // to the front without leaving it topmost.
            var topmost = Topmost;
            Topmost = true;
            Topmost = topmost;
        }
    }
}
