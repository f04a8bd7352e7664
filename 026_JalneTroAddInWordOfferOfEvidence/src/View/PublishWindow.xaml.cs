/*
 * Code-behind for the publish dialog: it binds the given view model as DataContext, lets the user
 * pick an output folder, hands publishing to the controller on OK, and has the controller save the
 * view model whenever the window closes.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
   [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Generated.")]
   public partial class PublishWindow
   {
      private readonly Controller controller;
      private readonly PublishWindowViewModel viewModel;

      [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
      public PublishWindow(Controller controller, PublishWindowViewModel viewModel)
      {
         InitializeComponent();

         this.controller = controller;

         DataContext = this.viewModel = viewModel;

         // Closed fires however the window is closed, so the view model is saved whether or not OK
         // was pressed.
         Loaded += OnLoaded;
         Closed += PublishWindow_Closed;
      }

      private void PublishWindow_Closed(object sender, EventArgs e)
      {
         controller.SavePublishWindowViewModel(viewModel);
      }


      private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
      {
         // Briefly forcing Topmost brings the window in front of other windows once, then the
         // original value is put back so it does not stay pinned on top.
         var used = Topmost;
         Topmost = true;
         Topmost = used;
      }

      private void ChooseOutputDirButton_Click(object sender, RoutedEventArgs e)
      {
         var dlg = new WinForms.FolderBrowserDialog();
         // The dialog opens on the current output directory, and the view model is only updated
         // when the user confirms with OK.
         dlg.SelectedPath = viewModel.OutputDirectory;
         if (dlg.ShowDialog() == WinForms.DialogResult.OK)
         {
            viewModel.OutputDirectory = dlg.SelectedPath;
         }
      }

      private void OKButton_Click(object sender, RoutedEventArgs e)
      {
         controller.Publish(viewModel, this, 0);
      }
   }
}
