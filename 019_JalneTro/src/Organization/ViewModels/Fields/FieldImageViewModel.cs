/*
 * Image field view model whose Image shows the container's blob image, or the supplied default
 * when there is no blob or the blob has no content. AddImage and DeleteImage replace or clear the
 * blob, make the field local and mark it for Save through MarkUnderlyingFieldAsChanged, which
 * refreshes Image through the override. The Can checks decide whether deleting or exporting is
 * offered.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;
using System;
using System.Drawing;

namespace JalneTro.Organization.ViewModels.Fields
{
    public class FieldImageViewModel : FieldBaseViewModel
    {
        /// <summary>
        /// Fallback image shown when the container holds no usable blob.
        /// </summary>
        private readonly Image _defaultImageSource;

        private Image _image;

        public FieldImageViewModel(Action onChange, FieldContainer fieldContainer, Image defaultImage, FieldUIFactory.Context viewMode, int defaultDocLcid, IFieldOptionsGroupBox ribbonFieldOptionsGroupBox)
            : base(onChange, fieldContainer, viewMode, defaultDocLcid, ribbonFieldOptionsGroupBox)
        {
            this._defaultImageSource = defaultImage;
            this.MapFromUnderlyingField();
        }

        protected override void MapFromUnderlyingField()
        {
            base.MapFromUnderlyingField();

            this.Image = this.UnderlyingFieldContainer.Blob != null && this.UnderlyingFieldContainer.Blob.HasContent() ? this.UnderlyingFieldContainer.Blob.GetImage() : this._defaultImageSource;
        }

        public bool CanImageBeDeleted()
        {
            // A field that is locked by inheritance cannot have its image deleted.
            if (this.UnderlyingFieldContainer.Field.Inherited && this.UnderlyingFieldContainer.Field.Locked)
            {
                return false;
            }

            // Otherwise deletion needs a blob and a field not already marked Delete, as it is
            // after TransferFromFather.
            return this.UnderlyingFieldContainer.Blob != null && this.UnderlyingFieldContainer.Field.Command != SyncCommandEnum.Delete;
        }

        public bool CanImageBeExported()
        {
            return this.UnderlyingFieldContainer.Blob != null;
        }

        public Image Image
        {
            get
            {
                return this._image;
            }

            set
            {
                if (this._image != value)
                {
                    this._image = value;
                    this.RaisePropertyChanged(nameof(this.Image));
                }
            }
        }

        /// <summary>
        /// Even without a blob, the field is still made local and marked for Save, which leaves it
        /// empty here instead of inherited.
        /// </summary>
        public void DeleteImage()
        {
            if (this.UnderlyingFieldContainer.Blob != null)
            {
                this.UnderlyingFieldContainer.Blob = null;
                this.UnderlyingFieldContainer.Field.BlobId = null;
            }

            this.UnderlyingFieldContainer.Field.Inherited = false;
            this.UnderlyingFieldContainer.Field.Level = 0;
            this.MarkUnderlyingFieldAsChanged(SyncCommandEnum.Save);
        }

        internal void AddImage(Image image)
        {
            // Each added image gets a new blob id, which is copied into Field.BlobId to link the
            // field to the blob.
            this.UnderlyingFieldContainer.Blob = new Blob
            {
                Id = Guid.NewGuid(),
            };
            this.UnderlyingFieldContainer.Blob.SetImage(image);
            this.UnderlyingFieldContainer.Field.Inherited = false;
            this.UnderlyingFieldContainer.Field.Level = 0;
            this.UnderlyingFieldContainer.Field.BlobId = this.UnderlyingFieldContainer.Blob.Id;
            this.MarkUnderlyingFieldAsChanged(SyncCommandEnum.Save);
        }
    }
}
