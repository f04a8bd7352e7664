/*
 * Lets an administrator review the function modules from the register, stage edits to each
 * module's global configuration and default flag, and then save or discard them as one batch.
 * Navigating to the view installs this view model's own ribbon group boxes into the shared
 * settings tab and rebuilds the module list. Each module in the list is wrapped in a list item
 * that reads and writes its default flag and its changed marker through this view model. Staged
 * edits live in one dictionary keyed by module. Save copies them onto the modules and saves each
 * one, Cancel throws them away, and both then rebuild the list. Save and Cancel are enabled only
 * while that dictionary holds at least one entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using FontAwesome.WPF;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core;
using JalneTro.Core.Classes;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.Ribbon;
using JalneTro.Ribbon.Interface;
using JalneTro.Setting.Functions;
using JalneTro.Setting.Views;
using JalneTro.Shared;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Events;
using JalneTro.Shared.Utilities;
using JalneTro.Shared.Wpf;
using JalneTro.UI.Components.GlobalProviderViewer;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.Controls;

namespace JalneTro.Setting.ViewModels
{
  /// <summary>
  /// One row of the module list; its getters ask the owning view model, so a staged but unsaved
  /// default or change shows in the row before Save.
  /// </summary>
  public class FunctionModuleListItem : NotificationObject
  {
    private readonly DocumentFunctionsViewModel viewModel;

    public IFunctionModule FunctionModule { get; private set; }

    public bool IsNotActive => !FunctionModule.IsAvailable;


    /// <summary>
    /// True once the module has a staged entry; the binding only sees a new value when
    /// RaiseConfigurationChanged is called.
    /// </summary>
    public bool IsConfigurationChanged => viewModel.IsConfigurationChanged(FunctionModule);

    public bool IsDefault
    {
      get
      {
        return viewModel.GetDefault(FunctionModule);
      } 
      set
      {
        // Assigning the value already in effect (staged or saved) does nothing, so toggling back
        // and forth in the UI does not stage a spurious entry.
        if (value == viewModel.GetDefault(FunctionModule))
        {
          return;
        }

        // UpdateDefault works on SelectedDocumentFunctionModule rather than taking a module, so
        // this row must be selected first or the flag would be staged for another module.
        viewModel.SelectedDocumentFunctionModule = this;

        viewModel.UpdateDefault(value);
      }
    }

    /// <summary>
    /// Global modules cannot have their default flag toggled from the list.
    /// </summary>
    public bool IsDefaultEnabled => !FunctionModule.IsGlobal;

    /// <summary>
    /// Read once from register.IsDocumentFunctionActive when the list is built; it is not refreshed
    /// until the list is rebuilt.
    /// </summary>
    public bool IsDocumentFunctionEnabled { get; }

    public FunctionModuleListItem(
      IFunctionModule module,
      bool isDocumentFunctionEnabled,
      DocumentFunctionsViewModel viewModel)
    {
      FunctionModule = module;
      IsDocumentFunctionEnabled = isDocumentFunctionEnabled;
      this.viewModel = viewModel;
    }

    public void RaiseConfigurationChanged()
    {
      RaisePropertyChanged(() => IsConfigurationChanged);
    }
  }

  [Export]
  public class DocumentFunctionsViewModel : BaseModel, IConfirmNavigationRequest, INavigationAware
  {
    private readonly SettingRibbonTabViewModel ribbonTab;
    private readonly IDocumentFunctionModuleRegister register;
    /// <summary>
    /// Both group boxes are created and owned here; OnNavigatedTo puts them into the shared ribbon
    /// tab in place of the tab's own instances.
    /// </summary>
    private readonly RibbonEditCustomizableFieldsGroupBox ribbonEditCustomizableFieldsGroupBox = new RibbonEditCustomizableFieldsGroupBox();
    private readonly RibbonFieldDefinitionGroupBox fieldDefinitionGroupBox = new RibbonFieldDefinitionGroupBox();

    /// <summary>
    /// Staged edits: Item1 is the pending global configuration (null means use the default, as
    /// ShowConfigurationDialog reports it) and Item2 the pending default flag. Each write stores
    /// both, copying the untouched one from the existing entry or from the module. The dictionary
    /// is cleared whenever the list is rebuilt and on navigating away.
    /// </summary>
    private readonly Dictionary<IFunctionModule, Tuple<string, bool>> changedFunctionsList =
      new Dictionary<IFunctionModule, Tuple<string, bool>>();

    private FunctionModuleListItem selectedDocumentFunctionModule;

    [ImportingConstructor]
    public DocumentFunctionsViewModel(
      IDocumentFunctionModuleRegister register,
      SettingRibbonTabViewModel ribbonTab)
    {
      this.ribbonTab = ribbonTab;
      this.register = register;

      // CanSave and CanCancel are only re-evaluated when RaiseCanExecuteChanged is called on the
      // group box, which is why every change to the staged edits is followed by such calls.
      ribbonEditCustomizableFieldsGroupBox.SaveButton.Command = new DelegateCommand(Save, CanSave);
      ribbonEditCustomizableFieldsGroupBox.CancelButton.Command = new DelegateCommand(Cancel, CanCancel);

      // Only the field properties button, which runs Edit, and the two global windows are live on
      // this view.
      fieldDefinitionGroupBox.AddFieldButton.IsEnabled = false;
      fieldDefinitionGroupBox.RemoveFieldButton.IsEnabled = false;
      fieldDefinitionGroupBox.FieldPropertiesButton.Command = new DelegateCommand(Edit, CanEdit);
      fieldDefinitionGroupBox.GlobalConfigurationsButton.Visibility = Visibility.Visible;
      fieldDefinitionGroupBox.GlobalConfigurationsButton.Command = new DelegateCommand(() =>
      {
        GlobalConfigurationController.OpenOrActivateConfigurationWindow(Application.Current.MainWindow);
      });
      fieldDefinitionGroupBox.GlobalTranslationButton.Visibility = Visibility.Visible;
      fieldDefinitionGroupBox.GlobalTranslationButton.Command = new DelegateCommand(() =>
      {
        GlobalConfigurationController.OpenOrActivateTranslationWindow(Application.Current.MainWindow);
      });
    }

    public ObservableCollection<FunctionModuleListItem> AvailableFunctionModules { get; set; }

    public FunctionModuleListItem SelectedDocumentFunctionModule
    {
      get
      {
        return selectedDocumentFunctionModule;
      }
      set
      {
        if (selectedDocumentFunctionModule == value)
        {
          return;
        }

        selectedDocumentFunctionModule = value;
        RaisePropertyChanged(() => SelectedDocumentFunctionModule);
        // Edit's availability depends on the selection, so the commands are re-queried whenever it
        // changes.
        ribbonEditCustomizableFieldsGroupBox.RaiseCanExecuteChanged();
        fieldDefinitionGroupBox.RaiseCanExecuteChanged();
      }
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
      // Only navigation URIs built for DocumentFunctionsView set up the ribbon and rebuild the
      // list; other navigation leaves both as they are.
      if (navigationContext.Uri as NavigationUri<DocumentFunctionsView, NavigationItem> == null)
      {
        return;
      }
      ribbonTab.Adapter.SetGroupBoxViewModel<IEditCustomizableFieldsGroupBoxAction>(ribbonEditCustomizableFieldsGroupBox);
      ribbonTab.Adapter.SetGroupBoxViewModel<IFieldDefinitionGroupBox>(fieldDefinitionGroupBox);
      ResetDocumentFunctionsList();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
      return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
      // Pending edits are dropped without asking, since ConfirmNavigationRequest always lets
      // navigation continue.
      changedFunctionsList.Clear();
    }

    public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
    {
      continuationCallback(true);
    }

    public bool IsConfigurationChanged(IFunctionModule module)
    {
      return changedFunctionsList.ContainsKey(module);
    }

    private void ResetDocumentFunctionsList()
    {
      changedFunctionsList.Clear();
      // Only modules visible in the admin list are shown, and fresh list items are created each
      // time, so the former selected item is no longer part of the new list.
      AvailableFunctionModules = new ObservableCollection<FunctionModuleListItem>(register
        .GetFunctionModules(true)
        .Where(x=> x.IsVisibleInWindowsClientAdminList)
        .Select(x => new FunctionModuleListItem(x, register.IsDocumentFunctionActive(x.Id), this)));

      // A new collection is assigned rather than changed in place, so the binding needs this
      // notification to pick it up.
      RaisePropertyChanged(() => AvailableFunctionModules);

      ribbonEditCustomizableFieldsGroupBox.RaiseCanExecuteChanged();
      fieldDefinitionGroupBox.RaiseCanExecuteChanged();
    }

    private bool CanCancel()
    {
      return changedFunctionsList.Count > 0;
    }

    private void Cancel()
    {
      ResetDocumentFunctionsList();
    }

    private bool CanSave()
    {
      return changedFunctionsList.Count > 0;
    }

    private void Save()
    {
      foreach (var pair in changedFunctionsList)
      {
        // The staged values are written onto the module before Save so that Save persists them;
        // the rebuild afterwards clears the staged edits.
        pair.Key.GlobalConfiguration = pair.Value.Item1;
        pair.Key.IsDefault = pair.Value.Item2;
        pair.Key.Save();
      }
      ResetDocumentFunctionsList();
    }

    private bool CanEdit()
    {
      // Enabled when a module is selected and its configuration is editable, or when it is one of
      // the two known global provider modules, even if they are not editable.
      var moduleId = SelectedDocumentFunctionModule?.FunctionModule.Id;
      if (SelectedDocumentFunctionModule != null)
      {
        if (!SelectedDocumentFunctionModule.FunctionModule.EditableConfiguration &&
            moduleId != KnownDocumentFunctions.GlobalConfigurationProviderModuleId &&
            moduleId != KnownDocumentFunctions.GlobalTranslationProviderModuleId)
        {
          return false;
        }
        return true;
      }
      return false;
    }

    public void Edit()
    {
      // Returns without a dialog unless the selected module has an editable configuration and is
      // visible in the admin list.
      if (SelectedDocumentFunctionModule == null || !SelectedDocumentFunctionModule.FunctionModule.EditableConfiguration || !SelectedDocumentFunctionModule.FunctionModule.IsVisibleInWindowsClientAdminList )
      {
        return;
      }

      try
      {
        // Single throws when the register holds no module or several modules with this Id; the
        // catch below turns that into an error message box.
        var module = register.GetFunctionModules(true).Single(x => x.Id == SelectedDocumentFunctionModule.FunctionModule.Id);
        
        // The dialog starts from the staged configuration if there is one, otherwise from the
        // saved global configuration.
        var currentConfig = changedFunctionsList.ContainsKey(SelectedDocumentFunctionModule.FunctionModule)
        ? changedFunctionsList[SelectedDocumentFunctionModule.FunctionModule].Item1
        : SelectedDocumentFunctionModule.FunctionModule.GlobalConfiguration;

        ShowConfigurationDialog(SelectedDocumentFunctionModule.FunctionModule, currentConfig, SelectedDocumentFunctionModule.IsDocumentFunctionEnabled, true, (success, newConfig) =>
        {
          if (success.HasValue && success.Value)
          {
            // Only a different string is staged: if "A" is staged and the dialog returns "A",
            // nothing changes and Save stays as it was.
            if (newConfig != currentConfig)
            {
              // Keeps an already staged default flag; otherwise the module's saved IsDefault is
              // carried along.
              changedFunctionsList[SelectedDocumentFunctionModule.FunctionModule] = Tuple.Create(newConfig,
                  changedFunctionsList.ContainsKey(SelectedDocumentFunctionModule.FunctionModule)
                      ? changedFunctionsList[SelectedDocumentFunctionModule.FunctionModule].Item2
                      : SelectedDocumentFunctionModule.FunctionModule.IsDefault);

              ribbonEditCustomizableFieldsGroupBox.RaiseCanExecuteChanged();
              fieldDefinitionGroupBox.RaiseCanExecuteChanged();

              SelectedDocumentFunctionModule.RaiseConfigurationChanged();
            }
          }
        });
      }
      catch (Exception ex)
      {
        Trace.TraceError("Exception occurred in edit configuration: " + ex);
        MessageBox.Show(Core.Resources.MessageBoxTextEditConfigurationError, Core.Resources.MessageBoxTitleConfigurationError, MessageBoxButton.OK, MessageBoxImage.Hand);
      }
    }

    /// <summary>
    /// Opens a modal configuration editor and calls back with the dialog result and a configuration
    /// that is the edited text, null when "use default" is checked, or the passed-in value
    /// unchanged when the dialog is not confirmed.
    /// </summary>
    public void ShowConfigurationDialog(
      IFunctionModule module,
      string configuration,
      bool isDocumentFunctionAvailable,
      bool isGlobalConfig,
      Action<bool?, string> callback)
    {
      var moduleRegister = ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>();

      // With isGlobalConfig the editor's constructor gets the module's DefaultConfiguration,
      // otherwise its global configuration falling back to the default; the editor text falls back
      // from configuration to global to default, and a null configuration starts with
      // UseDefaultConfig checked.
      var viewModel = new DocumentFunctionConfigurationViewModel(isGlobalConfig ? module.DefaultConfiguration : (module.GlobalConfiguration ?? module.DefaultConfiguration))
      {
        Configuration = configuration ?? module.GlobalConfiguration ?? module.DefaultConfiguration,
        UseDefaultConfig = configuration == null,
        ConfigurationSchema = module.ConfigurationSchema,
        TabNameSelected = module.DisplayName,
        TabNameConfig = Core.Resources.XmlEditorTabGlobalConfig,
        TabNameTranslation = Core.Resources.XmlEditorTabGlobalTranslation,
        Module = module,
        IsDocumentFunctionActive = isDocumentFunctionAvailable
      };

      var dialog = new WpfModalDialogHelper(Application.Current.MainWindow);
      dialog.ShowModal(() =>
      {
        var view = new DocumentFunctionConfigurationView();
        view.DataContext = viewModel;

        // Listen for config updates
        viewModel.ConfigUpdatedSubscriptionToken = ServiceLocator.Current
          .GetInstance<IEventAggregator>()
          .GetEvent<DocumentFunctionChangedEvent>()
          .Subscribe(args =>
          {
            // While the dialog is open, a DocumentFunctionChangedEvent for this module reloads its
            // global configuration from the register into the editor on the UI thread.
            if (viewModel.Module.Id == args.Id)
            {
              viewModel.Config = moduleRegister.GetFunctionModule(args.Id).GlobalConfiguration;
            }
          }, ThreadOption.UIThread, true);

        // Each of the module's configuration commands becomes a button; it runs through
        // ExecuteDFCommandSafely with services tied to the dialog window, and the text it returns
        // replaces the editor's configuration.
        viewModel.CustomCommands =
          module.ConfigurationCommands.Select(cc => new UiCommand<string>(config =>
          {
            DocumentFunctionHelper.ExecuteDFCommandSafely(view, viewModel.Module.Name, viewModel.Module.Id, cc.Text, () => cc.Execute(GetServices(view), config, (newConfig) => viewModel.Configuration = newConfig));
          }, config => true)
          {
            Icon = (FontAwesomeIcon)cc.FontAwesomeIcon,
            Text = cc.Text,
            ToolTip = cc.Tooltip
          }).ToList();

        return view;
      }, (dialogResult) =>
      {
        if (dialogResult.HasValue && dialogResult.Value)
        {
          configuration = viewModel.UseDefaultConfig ? null : viewModel.Configuration;
        }
        callback(dialogResult, configuration);

        // The subscription was made with a strong reference, so it must be removed here or the
        // closed dialog's view model would stay alive and keep reacting to events.
        ServiceLocator.Current
          .GetInstance<IEventAggregator>()
          .GetEvent<DocumentFunctionChangedEvent>()
          .Unsubscribe(viewModel.ConfigUpdatedSubscriptionToken);
      });
    }

    /// <summary>
    /// Supplies an IDialogHelper owned by the given window, so dialogs opened by configuration
    /// commands are modal to the configuration window.
    /// </summary>
    private ServiceContainer GetServices(Window window)
    {
      var serviceContainer = new ServiceContainer();
        
      serviceContainer.AddService<IDialogHelper>(new WpfModalDialogHelper(window));

      return serviceContainer;
    }

    public void UpdateDefault(bool newValue)
    {
      if (SelectedDocumentFunctionModule == null)
      {
        return;
      }
      // Stages the new default while keeping a staged configuration, or otherwise the module's
      // saved GlobalConfiguration.
      changedFunctionsList[SelectedDocumentFunctionModule.FunctionModule] = Tuple.Create(changedFunctionsList.ContainsKey(SelectedDocumentFunctionModule.FunctionModule)
          ? changedFunctionsList[SelectedDocumentFunctionModule.FunctionModule].Item1
          : SelectedDocumentFunctionModule.FunctionModule.GlobalConfiguration, newValue);

      ribbonEditCustomizableFieldsGroupBox.RaiseCanExecuteChanged();
      fieldDefinitionGroupBox.RaiseCanExecuteChanged();

      SelectedDocumentFunctionModule.RaiseConfigurationChanged();
    }

    /// <summary>
    /// Returns the staged default flag when the module has an entry, otherwise the saved one.
    /// </summary>
    public bool GetDefault(IFunctionModule module)
    {
      if (!changedFunctionsList.ContainsKey(module))
      {
        return module.IsDefault;
      }
      else
      {
        return changedFunctionsList[module].Item2;
      }
    }
  }
}
