using System.ComponentModel.Composition;
using System.Windows;
using Fluent;
using Microsoft.Practices.Prism.Regions;
using JalneTro.Core;
using JalneTro.Document.ViewModels;

namespace JalneTro.Document.Views
{
  [ViewExport(RegionName = "RibbonRegion")]
  [PartCreationPolicy(CreationPolicy.Shared)]
  [ViewSortHint("1")]
  public partial class DocumentRibbonTab : RibbonTabItem
  {
    /// <summary>
    /// Shared MEF part placed in the ribbon region; the view sort hint orders it among other ribbon
    /// tabs.
    /// </summary>
    public DocumentRibbonTab()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The Minimized property of the RibbonTabItem control cannot be overriden because it is not marked as virtual, so we patch it.
    /// </summary>
    public new bool IsMinimized
    {
      // Hides the base property so the tab never reports itself minimized; setter ignores any
      // value.
      get { return false; }
      set { }
    }

    [Import]
    public DocumentRibbonTabViewModel ViewModel { 
      get
      {
        // Returns null when the DataContext is not this view model type.
        return DataContext as DocumentRibbonTabViewModel;
      }
      set 
      {
        DataContext = value;
      }
    }

    [Import]
    private Controllers.TemplateGroupController Controller
    {
      get;
      set;
    }

    /// <summary>
    /// Selecting this tab always switches the main area to the document view through the
    /// controller.
    /// </summary>
    protected override void OnSelected(RoutedEventArgs e)
    {
      base.OnSelected(e);

      Controller.ShowDocumentViewCommand.Execute();
    }
  }
}
