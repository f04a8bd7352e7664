/*
 * View model for the dialog that picks an external template file and, optionally, a preview file.
 * CanImport is computed from TemplateFileName, so that setter announces both properties. The
 * constructor registers the view type with the dialog service for this view model type, and
 * closing is never blocked.
 */
using System.Linq.Expressions;
using JalneTro.Core;
using JalneTro.Core.DialogService;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Document.Views;

namespace JalneTro.Document.ViewModels
{
  public class ImportExternalTemplateDlgViewModel : NotificationObject, IDialogViewModel
  {
    private string templateFileName;
    public string TemplateFileName
    {
      get { return templateFileName; }
      set
      {
        templateFileName = value;
        RaisePropertyChanged(() => TemplateFileName);
        // CanImport has no setter of its own, so bound controls re-read it only because of this
        // notification.
        RaisePropertyChanged(() => CanImport);
      }
    }

    private string templateFileFilter;
    public string TemplateFileFilter
    {
      get { return templateFileFilter; }
      set
      {
        templateFileFilter = value;
        RaisePropertyChanged(() => TemplateFileFilter);
      }
    }

    private string previewFileName;
    public string PreviewFileName
    {
      get { return previewFileName; }
      set
      {
        previewFileName = value;
        RaisePropertyChanged(()=>PreviewFileName);
      }
    }

    public string PreviewFileFilter
    {
      // Read-only and taken from resources, so it never changes and needs no notification.
      get { return JalneTro.Core.Resources.PreviewFileFilter; }
    }

    /// <summary>
    /// Changes after binding are not announced, since no change notification is raised.
    /// </summary>
    public bool ShowPreviewFileSelection { get; set; }

    public bool CanImport { get { return string.IsNullOrEmpty(TemplateFileName) == false; }}

    public ImportExternalTemplateDlgViewModel(IDialogService dialogService)
    {
      dialogService.RegisterView<ImportExternalTemplateDlgView, ImportExternalTemplateDlgViewModel>();
    }

    #region IDialogViewModel methods

    public bool CanClose()
    {
      return true;
    }

    public void Close()
    {
    }

    #endregion IDialogViewModel methods

  }
}
