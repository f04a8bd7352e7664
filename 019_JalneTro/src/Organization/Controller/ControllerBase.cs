/*
 * Connects the ribbon's field-option buttons (lock, take over from the father, export, add and
 * delete image) to the view model of whichever field has logical focus in the active view. Each
 * command's action and can-execute predicate look up that view model again through
 * GetDataContextFromFocusedField, so button availability follows focus only when
 * CheckFieldOptionButtons is called to re-query them. Adding and exporting images go through file
 * dialogs, warn about large or differently sized images, and report exceptions through the
 * imported message service. The State and IsValid setters re-query the ribbon group boxes'
 * commands, and BindRibbon hands all seven group boxes to the ribbon tab's adapter.
 */
using FontAwesome.WPF;
using Microsoft.Practices.Prism.Commands;
using JalneTro.Core.Interfaces;
using JalneTro.Organization.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalneTro.Controls;
using JalneTro.Core.Repository;
using JalneTro.Organization.ViewModels.Fields;
using JalneTro.Ribbon;
using JalneTro.UI.Components.Shared.MessageBox;

namespace JalneTro.Organization.Controller
{
    #region

    using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
    using System;
    using System.ComponentModel.Composition;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using FontAwesome.WPF;
    using Microsoft.Practices.Prism.Commands;
    using JalneTro.Controls;
    using JalneTro.Core.Interfaces;
    using JalneTro.Core.Repository;
    using JalneTro.Organization.ViewModels;
    using JalneTro.Organization.ViewModels.Fields;
    using JalneTro.Ribbon;
    using JalneTro.Ribbon.Interface;
    using JalneTro.UI.Components.Shared.MessageBox;

    #endregion

    /// <summary>
    /// Diese Klasse bildet die Basisimplementierung für alle Controller.
    /// </summary>
    public class ControllerBase : JalneTro.Controls.BaseModel, IOrganizationController
    {
        /// <summary>
        /// Die MessageService zur Ausgabe von Meldungen.
        /// </summary>
        [Import]
        private IMessageService _messageService;

        /// <summary>
        /// Ein Repositoryproxy auf welchem die Datenabfragen angestossen werden.
        /// </summary>
        protected readonly IRepositoryProxy repository;

        /// <summary>
        /// Die Referenz auf das Ribbonmenue.
        /// </summary>
        protected readonly ViewModels.OrganizationRibbonTabViewModel ribbonTab;

        /// <summary>
        /// Grösse des Bildes zu welchem zusätzliche Massnahmen getroffen werden.
        /// </summary>
        private const int ImageSizeWarningThresholdInBytes = 1024 * 1024;

        /// <summary>
        /// Der Status des Controllers.
        /// </summary>
        private StateEnum state;

        /// <summary>
        /// Der Status ob alle Eingaben gültig sind.
        /// </summary>
        private bool isValid;

        /// <summary>
        /// Das Ribbonmenüelement für die Aktion "Anmelden/Abmelden".
        /// </summary>
        protected readonly RibbonUserGroupBox ribbonUserGroupBox = new RibbonUserGroupBox();

        /// <summary>
        /// Das Ribbonmenüelement für die Aktion "Profil zurücksetzen".
        /// </summary>
        protected readonly RibbonProfileGroupBox ribbonProfileGroupBox = new RibbonProfileGroupBox();

        /// <summary>
        /// Das Ribbonmenüelement für die Aktion "Aktualisieren".
        /// </summary>
        protected readonly RibbonOrganizationGroupBox ribbonOrganizationGroupBox = new RibbonOrganizationGroupBox();

        /// <summary>
        /// Das Ribbonmenüelement für Aktionen auf einzelnen Feldern.
        /// </summary>
        protected readonly RibbonFieldOptionsGroupBox ribbonFieldOptionsGroupBox = new RibbonFieldOptionsGroupBox();

        /// <summary>
        /// Das Ribbonmenüelement für die Aktion „Verwaltung“.
        /// </summary>
        protected readonly RibbonManagementGroupBox ribbonManagementGroupBox = new RibbonManagementGroupBox();

        /// <summary>
        /// Das Ribbonmenüelement für die Aktion „Benutzerverwaltung“.
        /// </summary>
        protected readonly RibbonUserAdministrationGroupBox ribbonUserAdministrationGroupBox = new RibbonUserAdministrationGroupBox();

        /// <summary>
        /// Das Ribbonmenüelement für die Aktion „Berichte“.
        /// </summary>
        protected readonly RibbonSchedulingGroupBox ribbonSchedulingGroupBox = new RibbonSchedulingGroupBox();

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ControllerBase"/> Klasse.
        /// </summary>
        /// <param name="repository">Ein Repositoryproxy auf welchem die Datenabfragen angestossen werden.</param>
        /// <param name="ribbonTab">Die Referenz auf das Ribbonmenue.</param>
        public ControllerBase(IRepositoryProxy repository, ViewModels.OrganizationRibbonTabViewModel ribbonTab)
        {
            // Both references are only stored here; the commands created next read ActiveView when
            // they run, not now, so ActiveView may be assigned after construction.
            this.ribbonTab = ribbonTab;
            this.repository = repository;

            // Each DelegateCommand pairs an action with a predicate, and both resolve the focused
            // field separately when called, so no field is captured at construction time.
            this.ribbonFieldOptionsGroupBox.LockButton.Command = new DelegateCommand(() => this.Lock(), () => this.CanLock());
            this.ribbonFieldOptionsGroupBox.TransferOfFatherButton.Command = new DelegateCommand(() => this.TransferOfFather(), () => this.CanTransferOfFather());
            this.ribbonFieldOptionsGroupBox.ExportImageButton.Command = new DelegateCommand(() => this.ExportImage(), () => this.CanExportImage());
            this.ribbonFieldOptionsGroupBox.AddImageButton.Command = new DelegateCommand(() => this.AddImage(), () => this.CanAddImage());
            this.ribbonFieldOptionsGroupBox.DeleteImageButton.Command = new DelegateCommand(() => this.DeleteImage(), () => this.CanDeleteImage());
        }

        /// <summary>
        /// Enabled only for an image field. The field view model's own CanImageBeDeleted makes the
        /// final decision, and the result is false when nothing is focused or the focused field
        /// holds no image view model.
        /// </summary>
        private bool CanDeleteImage()
        {
            var context = this.GetDataContextFromFocusedField();

            if (context == null)
                return false;

            var imageContext = context as FieldImageViewModel;

            if (imageContext == null)
                return false;

            return imageContext.CanImageBeDeleted();
        }

        /// <summary>
        /// For a field that is not inherited, asks a yes/no question first. Yes (true) restores the
        /// image from the father through TransferFromFather, and No (false) deletes it. An
        /// inherited field is deleted at once without a prompt.
        /// </summary>
        private void DeleteImage()
        {
            var context = this.GetDataContextFromFocusedField();

            if (context != null)
            {
                var fieldImageContext = context as FieldImageViewModel;

                if (fieldImageContext != null)
                {
                    if (!fieldImageContext.UnderlyingFieldContainer.Field.Inherited)
                        GenericMessageBox.ShowDialog<bool?>(Application.Current.MainWindow, Core.Resources.ButtonDeleteImageQuestionTitle, Core.Resources.ButtonDeleteImageQuestion)
                            .WithButton(Core.Resources.ButtonYes, true)
                            .WithButton(Core.Resources.ButtonNo, false, true)
                            .Show(result =>
                            {
                                // A null result means the dialog was closed without pressing a
                                // button, so nothing happens. The else belongs to the inner if,
                                // which makes it the No branch.
                                if (result.HasValue)
                                    if (result.Value)
                                        fieldImageContext.TransferFromFather();
                                    else
                                        fieldImageContext.DeleteImage();
                            });
                    else
                        fieldImageContext.DeleteImage();
                }
            }
        }

        /// <summary>
        /// Any focused image field enables the button, whether or not it already has an image.
        /// Replacing an existing image is handled later by the dimension warning in AddImage.
        /// </summary>
        private bool CanAddImage()
        {
            var context = this.GetDataContextFromFocusedField();

            if (context == null)
                return false;

            if (!(context is FieldImageViewModel))
                return false;

            return true;
        }

        /// <summary>
        /// Lets the user pick a file, checks its size and dimensions with optional warnings, and
        /// passes the loaded image to the field view model. Every path that cancels returns without
        /// changing the field.
        /// </summary>
        private void AddImage()
        {
            var context = this.GetDataContextFromFocusedField();

            if (context != null)
            {
                var fieldImageContext = context as FieldImageViewModel;

                if (fieldImageContext != null)
                {
                    var addImageDialog = new CommonDialog {
                        InitialDirectory = Environment.SpecialFolder.MyPictures.ToString()
                    };

                    // The first entry combines every accepted format, and the entries after it
                    // narrow the list to one format each.
                    addImageDialog.Filter.Add(new FilterEntry(Core.Resources.OpenFileDialogFilterImages, "*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.wmf;*.emf"));
                    addImageDialog.Filter.Add(new FilterEntry(Core.Resources.OpenFileDialogFilterBmp, "*.bmp"));
                    addImageDialog.Filter.Add(new FilterEntry(Core.Resources.OpenFileDialogFilterGif, "*.gif"));
                    addImageDialog.Filter.Add(new FilterEntry(Core.Resources.OpenFileDialogFilterJpg, "*.jpg;*.jpeg"));
                    addImageDialog.Filter.Add(new FilterEntry(Core.Resources.OpenFileDialogFilterPng, "*.png"));
                    addImageDialog.Filter.Add(new FilterEntry(Core.Resources.OpenFileDialogFilterTiff, "*.tif;*.tiff"));
                    addImageDialog.Filter.Add(new FilterEntry(Core.Resources.OpenFileDialogFilterWmf, "*.wmf,*.emf"));
                    addImageDialog.Title = Core.Resources.CommonDialogOpen;

                    // A null or empty FileName after the dialog closes is taken as a cancel, and
                    // the method ends without doing anything.
                    addImageDialog.ShowOpen();

                    if (!string.IsNullOrEmpty(addImageDialog.FileName))
                        try
                        {
                            // FileInfo.Length is in bytes. The threshold is 1024 * 1024 =
                            // 1,048,576 bytes, so a 2,000,000-byte file brings up the prompt, and
                            // answering No aborts. A file at exactly 1,048,576 bytes passes
                            // without a warning.
                            var fileInfo = new FileInfo(addImageDialog.FileName);

                            // Add a warning that the image might not be of supported type/size
                            if (fileInfo.Length > ImageSizeWarningThresholdInBytes
                                && MessageBox.Show(string.Format(Core.Resources.DialogFileSizeToLarge, fileInfo.Length), Core.Resources.DialogFileSizeToLargeCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                            {
                                // Leaves before the image is loaded, so the file is never opened.
                                return;
                            }

                            // Load the selected image (it is used to check dimension)
                            var selectedImage = System.Drawing.Image.FromFile(addImageDialog.FileName, true);

                            // Show a warning, when the image was replaced by an image of another size
                            if (fieldImageContext.UnderlyingFieldContainer.Blob != null)
                            {
                                // The existing blob's image gives the comparison size. For
                                // example, an old 200×100 image replaced by a 200×120 one differs
                                // in height and triggers the prompt, which is formatted with the
                                // old width, old height, new width and new height in that order.
                                var oldImage = fieldImageContext.UnderlyingFieldContainer.Blob.GetImage();

                                if (selectedImage.Width != oldImage.Width || selectedImage.Height != oldImage.Height)
                                    if (MessageBox.Show(
                                            string.Format(
                                                Core.Resources.DialogImageDimensionDifferent,
                                                oldImage.Width,
                                                oldImage.Height,
                                                selectedImage.Width,
                                                selectedImage.Height
                                            ),
                                            Core.Resources.DialogImageDimensionDifferentCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning)
                                        == MessageBoxResult.No)
                                        return;

                            }

                            // Reached only after every warning that was shown was answered with
                            // Yes, or when no warning applied.
                            fieldImageContext.AddImage(selectedImage);
                        }
                        catch (Exception exception)
                        {
                            // Catches any failure from reading the file, decoding it with
                            // Image.FromFile (which throws for data that is not an image) or
                            // AddImage, and shows it under the add-image button title. This relies
                            // on MEF having filled the imported message service.
                            this._messageService.Error(Core.Resources.RibbonButtonTitleAddImage, exception.Message);
                        }
                }
            }
        }

        /// <summary>
        /// Enabled only when the focused field is an image field and its view model reports through
        /// CanImageBeExported that the image can be exported.
        /// </summary>
        private bool CanExportImage()
        {
            var context = this.GetDataContextFromFocusedField();

            if (context == null)
                return false;

            var fieldImageContext = context as FieldImageViewModel;

            if (fieldImageContext == null)
                return false;

            return fieldImageContext.CanImageBeExported();
        }

        /// <summary>
        /// Writes the focused field's blob content to a file the user chooses, using the blob's
        /// content type to decide the offered extension.
        /// </summary>
        private void ExportImage()
        {
            var context = this.GetDataContextFromFocusedField();

            if (context != null)
            {
                var saveImageDialog = new CommonDialog() { InitialDirectory = Environment.SpecialFolder.MyPictures.ToString() };
                saveImageDialog.Title = Core.Resources.CommonDialogSaveAs;

                // Takes the first known MIME type that matches the blob's content type and falls
                // back to JPEG when none matches. The first extension of that type becomes the
                // only filter and the default extension.
                var mimeType = KnownMimeTypes.GetMimeType(context.UnderlyingFieldContainer.Blob.ContentType).FirstOrDefault() ?? KnownMimeTypes.JPEG;
                var mimeTypeExtensionDefault = mimeType.Extensions.First();

                saveImageDialog.Filter.Add(new FilterEntry($"*.{mimeTypeExtensionDefault}", $"*.{mimeTypeExtensionDefault}"));
                saveImageDialog.DefaultExtension = mimeTypeExtensionDefault;

                // As in AddImage, an empty FileName means the dialog was cancelled, and nothing is
                // written.
                saveImageDialog.ShowSave();

                if (!string.IsNullOrEmpty(saveImageDialog.FileName))
                    try
                    {
                        string fname = saveImageDialog.FileName;

                        // When the chosen name has no extension, the default one is appended. For
                        // example, "photo" with the default extension "png" becomes "photo.png".
                        if (string.IsNullOrWhiteSpace(Path.GetExtension(fname)))
                            fname += "." + mimeTypeExtensionDefault;

                        // The stored bytes are written unchanged and not re-encoded.
                        // File.WriteAllBytes overwrites an existing file of the same name.
                        File.WriteAllBytes(fname, context.UnderlyingFieldContainer.Blob.Content);
                    }
                    catch (Exception exception)
                    {
                        // I/O errors such as a denied path are shown under the export button title
                        // instead of being thrown.
                        this._messageService.Error(Core.Resources.RibbonButtonTitleExportImage, exception.Message);
                    }
            }
        }

        /// <summary>
        /// False when nothing is focused. Otherwise the field view model decides whether its value
        /// can be taken over from the father.
        /// </summary>
        private bool CanTransferOfFather()
        {
            var context = this.GetDataContextFromFocusedField();

            if (context == null)
                return false;

            return context.CanFieldBeTransferedFromFather();
        }

        /// <summary>
        /// Does nothing when no field view model has focus.
        /// </summary>
        private void TransferOfFather()
        {
            var context = this.GetDataContextFromFocusedField();

            context?.TransferFromFather();
        }

        /// <summary>
        /// False without a focused field. Otherwise it defers to the field view model's
        /// CanFieldBeLocked.
        /// </summary>
        private bool CanLock()
        {
            var context = this.GetDataContextFromFocusedField();

            if (context == null)
                return false;

            return context.CanFieldBeLocked();
        }

        /// <summary>
        /// Delegates to the field's own Lock. The ribbon's checked state is only brought in line
        /// later by CheckFieldOptionButtons.
        /// </summary>
        private void Lock()
        {
            var context = this.GetDataContextFromFocusedField();

            context?.Lock();
        }

        /// <summary>
        /// Erlaubt die Überprüfung der Ribbon Buttonstatus in der Feldansicht
        /// </summary>
        public void CheckFieldOptionButtons()
        {
            // The commands do not watch focus themselves, so callers must invoke this whenever
            // focus or a field's lock state changes. It mirrors the focused field's Locked value
            // on the lock toggle and clears the toggle when nothing is focused.
            var context = this.GetDataContextFromFocusedField();

            if (context == null)
                this.ribbonFieldOptionsGroupBox.LockButton.IsChecked = false;
            else
                this.ribbonFieldOptionsGroupBox.LockButton.IsChecked = context.Locked;

            // Makes every field-option command evaluate its predicate again against the field that
            // now has focus.
            ribbonFieldOptionsGroupBox.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns null when there is no active view, when the focused element is not a Control or
        /// has no DataContext, or when the DataContext is not a FieldBaseViewModel.
        /// </summary>
        private FieldBaseViewModel GetDataContextFromFocusedField()
        {
            if (this.ActiveView == null)
                return null;

            // Asks for logical focus within the focus scope that contains ActiveView, not for
            // keyboard focus. This means a field can still count as focused while, for example,
            // the ribbon holds keyboard focus.
            var control = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(ActiveView)) as Control;

            if (control == null || control.DataContext == null)
                return null;

            var fieldContext = control.DataContext as FieldBaseViewModel;

            if (fieldContext != null)
                return fieldContext;

            return null;
        }

        /// <summary>
        /// Die aktuell aktive Ansicht.
        /// </summary>
        public System.Windows.Controls.UserControl ActiveView { get; set; }

        /// <summary>
        /// Bindet die benötigten ViewModels an das Ribbonmenue.
        /// </summary>
        protected void BindRibbon()
        {
            // Registers each of the seven group box view models with the adapter under its
            // interface type. Derived controllers call this so that the ribbon shows this
            // controller's buttons.
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IUserGroupBox>(this.ribbonUserGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IOrganizationUnitGroupBox>(this.ribbonOrganizationGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IFieldOptionsGroupBox>(this.ribbonFieldOptionsGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IManagementGroupBox>(this.ribbonManagementGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<ISchedulingGroupBox>(this.ribbonSchedulingGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IUserAdministrationGroupBox>(this.ribbonUserAdministrationGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IProfileGroupBox>(this.ribbonProfileGroupBox);
        }

        /// <summary>
        /// Der Status des Controllers.
        /// </summary>
        protected StateEnum State
        {
            // The field returns StateEnum.None, its default value, until the setter first changes
            // it.
            get => state;

            // Only a real change re-queries the commands. Assigning the current value again does
            // nothing, and the management and user-administration group boxes are never notified.
            set
            {
                if (this.state != value)
                {
                    this.state = value;
                    this.ribbonOrganizationGroupBox.RaiseCanExecuteChanged();
                    this.ribbonProfileGroupBox.RaiseCanExecuteChanged();
                    this.ribbonUserGroupBox.RaiseCanExecuteChanged();
                    this.ribbonFieldOptionsGroupBox.RaiseCanExecuteChanged();
                    this.ribbonSchedulingGroupBox.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Setzt den Status des Controllers auf Edit.
        /// </summary>
        public void RaiseChanged()
        {
            // Any input change moves the controller to Edit. Because the setter ignores repeated
            // values, calling this for every keystroke re-queries the commands only once.
            this.State = StateEnum.Edit;
        }

        /// <summary>
        /// Der Status ob alle Eingaben gültig sind.
        /// </summary>
        public bool IsValid
        {
            get => isValid;

            set
            {
                // Unlike State, this setter re-queries the five group boxes on every assignment,
                // even when the value stays the same.
                this.isValid = value;
                this.ribbonProfileGroupBox.RaiseCanExecuteChanged();
                this.ribbonUserGroupBox.RaiseCanExecuteChanged();
                this.ribbonOrganizationGroupBox.RaiseCanExecuteChanged();
                this.ribbonFieldOptionsGroupBox.RaiseCanExecuteChanged();
                this.ribbonSchedulingGroupBox.RaiseCanExecuteChanged();
            }

        }
        /// <summary>Wenn true tatsächlich gelockt wird (Speichert den Wert im ORG Profile)</summary>
        public bool CanLocksField { get; set; }

        /// <summary>Identifiziert einen Adminmode</summary>
        public virtual bool IsAdminMode { get { return false; } }

        /// <summary>
        /// Interner Status des des Controllers.
        /// </summary>
        protected enum StateEnum
        {
            /// <summary>
            /// Keine Aktionen.
            /// </summary>
            None,

            /// <summary>
            /// Es wurde etwas in den Eingaben geändert.
            /// </summary>
            Edit
        }

    }
}
