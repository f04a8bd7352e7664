/*
 * Backs the settings ribbon tab, holding three group-box slots that other view models can replace
 * through Adapter. The tab is shown only to users who are system administrators or can
 * administrate templates. Visibility is worked out in the constructor and again after every
 * repository synchronization finishes, because the user may log in during that process.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Ribbon;
using JalneTro.Ribbon.Interface;
using JalneTro.Core;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.Events;

namespace JalneTro.Setting.ViewModels
{
  [Export]
  public class SettingRibbonTabViewModel : NotificationObject
  {
    private readonly IRepositoryProxy repositoryProxy;
    private IEditCustomizableFieldsGroupBoxAction editCustomizableFieldsGroupBox;
    private IFieldDefinitionGroupBox fieldDefinitionGroupBox;
    private IGlobalSecurityGroupBox globalSecurityGroupBox;

    [ImportingConstructor]
    public SettingRibbonTabViewModel(IRepositoryProxy repositoryProxy)
    {
      this.repositoryProxy = repositoryProxy;
      // Default group boxes; DocumentFunctionsViewModel swaps in its own through Adapter when it
      // is navigated to.
      EditCustomizableFieldsGroupBox = new RibbonEditCustomizableFieldsGroupBox();
      FieldDefinitionGroupBox = new RibbonFieldDefinitionGroupBox();
      GlobalSecurityGroupBox = new RibbonGlobalSecurityGroupBox();

      UpdateVisibility();

      repositoryProxy.SynchronizeFinishedEvent += (object sender, SynchronizedFinishedEventArgs args) =>
      {
        // user has logged in during synchronize process
        // update the visibility of the ribbon tab after login process is finished
        UpdateVisibility();
      };

      // Set directly, without a change notification, and not tied to connectivity here.
      IsEnabled = true;
    }

    /// <summary>
    /// Each read creates a new RibbonTabAdapter around this view model.
    /// </summary>
    public RibbonTabAdapter Adapter
    {
      get
      {
        return new RibbonTabAdapter(this);
      }
    }

    public IEditCustomizableFieldsGroupBoxAction EditCustomizableFieldsGroupBox
    {
      get { return editCustomizableFieldsGroupBox; }
      set
      {
        // Assigning the same instance again raises no notification; a different instance replaces
        // what the ribbon shows.
        if (editCustomizableFieldsGroupBox == value)
        {
          return;
        }
        editCustomizableFieldsGroupBox = value;
        RaisePropertyChanged(() => EditCustomizableFieldsGroupBox);
      }
    }

    public IFieldDefinitionGroupBox FieldDefinitionGroupBox
    {
      get { return fieldDefinitionGroupBox; }
      set
      {
        if (fieldDefinitionGroupBox == value)
        {
          return;
        }
        fieldDefinitionGroupBox = value;
        RaisePropertyChanged(() => FieldDefinitionGroupBox);
      }
    }

    public IGlobalSecurityGroupBox GlobalSecurityGroupBox
    {
      get { return globalSecurityGroupBox; }
      set
      {
        if (globalSecurityGroupBox == value)
        {
          return;
        }
        globalSecurityGroupBox = value;
        RaisePropertyChanged(() => GlobalSecurityGroupBox);
      }
    }

    public string RibbonTabHeader
    {
      get
      {
        return Core.Resources.RibbonTabHeaderSettings;
      }
    }

    public bool IsVisible { get; private set; }

    public bool IsEnabled { get; private set; }

    private void UpdateVisibility()
    {
      // Visible if the current user passes either check; both are asked anew each time this runs.
      IsVisible = repositoryProxy.CurrentUser.IsSysAdmin() || repositoryProxy.CurrentUser.CanAdministrateTemplates(false);
      RaisePropertyChanged(() => IsVisible);
    }

    private void UpdateEnabled()
    {
      // Follows ConnectivityManager.IsConnected at the moment of the call and raises a
      // notification so the ribbon updates.
      IsEnabled = ConnectivityManager.IsConnected();
      RaisePropertyChanged(() => IsEnabled);
    }
  }

}
