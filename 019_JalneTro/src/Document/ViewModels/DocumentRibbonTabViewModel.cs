/*
 * Ribbon tab view model, exported through MEF, that holds the group box view models for templates,
 * view and administration. The constructor fills each slot with a new Ribbon implementation, and
 * each setter raises a change notification only when the new reference differs from the stored
 * one.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Ribbon;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Document.ViewModels
{
  [Export(typeof(DocumentRibbonTabViewModel))]
  public class DocumentRibbonTabViewModel : NotificationObject
  {
    /// <summary>
    /// Plain auto-property: setting it raises no change notification.
    /// </summary>
    public bool Selected { get; set; }

    private ITemplatesGroupBox templatesGroupBox;
    private IViewGroupBox viewGroupBox;
    private IAdministrationGroupBox administrationGroupBox;

    [ImportingConstructor]
    public DocumentRibbonTabViewModel()
    {
      TemplatesGroupBox       = new RibbonTemplatesGroupBox();
      ViewGroupBox            = new RibbonViewGroupBox();
      AdministrationGroupBox  = new RibbonAdministrationGroupBox();
    }

    /// <summary>
    /// Each read builds a new RibbonTabAdapter around this view model, so two reads never return
    /// the same instance.
    /// </summary>
    public RibbonTabAdapter Adapter { get { return new RibbonTabAdapter(this); } }

    public ITemplatesGroupBox TemplatesGroupBox
    {
      get { return templatesGroupBox; }
      set
      {
        if (templatesGroupBox == value) return;

        templatesGroupBox = value;
        RaisePropertyChanged(() => TemplatesGroupBox);
      }
    }

    public IViewGroupBox ViewGroupBox
    {
      get { return viewGroupBox; }
      set
      {
        if (viewGroupBox == value) return;

        viewGroupBox = value;
        RaisePropertyChanged(() => ViewGroupBox);
      }
    }

    public IAdministrationGroupBox AdministrationGroupBox
    {
      get { return administrationGroupBox; }
      set
      {
        if (administrationGroupBox == value) return;

        administrationGroupBox = value;
        RaisePropertyChanged(() => AdministrationGroupBox);
      }
    }
  }
}
