/*
 * Presents one sub-template in the relations tab. Its name, description and id are read from a
 * SimpleTemplateViewModel, its preview image is loaded through the parent
 * EditorTabRelationsViewModel's repository, and it holds the relation being edited. Every property
 * change of the displayed template is raised again as its own notification.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using JalneTro.Core;
using JalneTro.Shared.Enum;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    public class EditorTabRelationsSubTemplateViewModel : ChangeViewModel
    {
        private SimpleTemplateViewModel templateToDisplay;
        private TemplateRelationViewModel relationToEdit;
        private Image previewImage;
        /// <summary>
        /// Parent view model whose repository supplies the preview data.
        /// </summary>
        private readonly EditorTabRelationsViewModel baseModel;

        public string FullName => templateToDisplay.FullName;

        public string Description => templateToDisplay.Description;

        public Guid Id => templateToDisplay.Id;

        public Image PreviewImage
        {
            get { return previewImage; }
            set
            {
                previewImage = value;
                RaisePropertyChanged(nameof(PreviewImage));
            }
        }

        public EditorTabRelationsSubTemplateViewModel(EditorTabRelationsViewModel baseModel)
        {
            this.baseModel = baseModel;
        }

        public SimpleTemplateViewModel TemplateToDisplay
        {
            get
            {
                return templateToDisplay;
            }
            set
            {
                // The old handler is removed first. Assigning null leaves the previous template in
                // place and re-attaches the handler to it, so the view keeps showing that
                // template.
                if (templateToDisplay != null)
                {
                    templateToDisplay.PropertyChanged -= TemplateToDisplay_PropertyChanged;
                }

                if (value != null)
                {
                    RaisePropertyChanged(ref templateToDisplay, value);
                    RaisePropertyChanged(nameof(FullName));
                    RaisePropertyChanged(nameof(Description));
                    RaisePropertyChanged(nameof(Id));
                    // Runs after the field is set because ReloadPreview reads Id from the new
                    // template.
                    ReloadPreview();
                }

                if (templateToDisplay != null)
                {
                    templateToDisplay.PropertyChanged += TemplateToDisplay_PropertyChanged;
                }
            }
        }

        private void TemplateToDisplay_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are forwarded unchanged; FullName, Description and Id on this class
            // share those names, so their bindings refresh.
            RaisePropertyChanged(e.PropertyName);
        }

        public void ReloadPreview()
        {
            // Id reads templateToDisplay, so a template must be set first. When no preview data
            // comes back, the empty-document resource image is shown.
            var data = baseModel.repository.GetTemplateData(Id, BlobTypeEnum.Preview);
            PreviewImage = data != null ? new Bitmap(new MemoryStream(data)) : JalneTro.Core.Resources.EmptyDocument;
        }

        public TemplateRelationViewModel RelationToEdit
        {
            get { return relationToEdit; }
            set
            {
                relationToEdit = value;
                RaisePropertyChanged(nameof(RelationToEdit));
            }
        }
    }
}
