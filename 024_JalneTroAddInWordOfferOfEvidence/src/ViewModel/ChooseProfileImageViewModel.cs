/*
 * Loads the image fields of the repository's default profile on a background task and exposes
 * them, with a selection and a loading state, for data binding. LoadCurrentProfileAsync uses the
 * isLoading flag under syncRoot to stop overlapping loads, captures the calling thread's
 * Dispatcher and starts LoadCurrentProfileAsyncMethod. That method reads the repository off the UI
 * thread, then hands the finished list back through the Dispatcher, where the collection is
 * swapped in, the first entry selected and the flag cleared. A continuation that runs only on
 * failure logs the error and clears the flag the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using NLog;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Shared.Enum;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class ChooseProfileImageViewModel : NotificationObject
    {
        private ObservableCollection<ProfileImage> profileImages;

        private ProfileImage selectedProfileImage;

        public ChooseProfileImageViewModel()
        {
        }

        /// <summary>
        /// Checked and set under syncRoot, so only one load runs at a time. It is cleared on the UI
        /// thread on both the success path and the failure path, which lets a later call start a
        /// new load.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Captured afresh on each load so the background task can marshal its results, and the
        /// cleared flag, back to the thread that started it.
        /// </summary>
        private Dispatcher uiThread;

        /// <summary>
        /// Call this from the thread that owns the bound view, because Dispatcher.CurrentDispatcher
        /// is taken from whichever thread calls here. A thread without a running dispatcher loop
        /// would never process the Invoke calls made later.
        /// </summary>
        public void LoadCurrentProfileAsync()
        {
            lock (syncRoot)
            {
                // A second call while a load is running returns here without starting another
                // task.
                if (isLoading)
                {
                    return;
                }
                IsLoading = true;
            }
            uiThread = Dispatcher.CurrentDispatcher;
            // The success path clears IsLoading inside LoadCurrentProfileAsyncMethod. This
            // continuation covers exceptions from the repository or the image conversion, so a
            // failed load can still be retried.
            Task.Factory.StartNew(LoadCurrentProfileAsyncMethod).ContinueWith(t =>
            {
                SingletonProvider.Logger.Error("Loading the profile images failed: " + t.Exception);
                uiThread.Invoke(new Action(() =>
                {
                    lock (syncRoot)
                    {
                        IsLoading = false;
                    }
                }));
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private object syncRoot = new object();

        private void LoadCurrentProfileAsyncMethod()
        {
            var repo = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            // Definitions are keyed by Id so each field's title can be looked up below.
            // ToDictionary throws if two definitions share an Id.
            var fieldDefinitions = repo.FieldDefinitions.ToDictionary(x => x.Id, x => x);
            var profileFieldContainer = repo.GetProfileContainer(repo.DefaultProfileId);

            List<ProfileImage> profileImages = new List<ProfileImage>();

            foreach (FieldContainer field in profileFieldContainer.Fields)
            {
                // Only image-typed fields that have a blob and a decodable image are offered.
                if (field.Field.FieldType == FieldTypeEnum.Image
                    && field.Blob != null)
                {
                    var img = field.Blob.GetImage();
                    if (img != null)
                    {
                        // The first field per definition id wins. For example, two fields with the
                        // same FieldDefinitionId produce one entry.
                        if (!profileImages.Any(pi => pi.FieldDefinitionGuid == field.Field.FieldDefinitionId))
                        {
                            // The title lookup uses the dictionary indexer. A field whose
                            // definition id is missing throws KeyNotFoundException, which faults
                            // the task.
                            var profileImage = new ProfileImage
                            {
                                FieldDefinitionGuid = field.Field.FieldDefinitionId,
                                ImageTitle = fieldDefinitions[field.Field.FieldDefinitionId].FieldId,
                                Image = Utilities.BitmapToBitmapSource(new Bitmap(img), true)
                            };
                            profileImages.Add(profileImage);
                        }
                    }
                }
            }
            // Invoke is synchronous, so this returns once the UI thread has swapped in
            // the new collection and cleared IsLoading.
            uiThread.Invoke(delegate
            {
                // The local list shadows the field, hence the this. The backing field is written
                // directly, and HasElements is still raised because the IsLoading setter below
                // raises it after the new collection is in place.
                this.profileImages = new ObservableCollection<ProfileImage>(profileImages);
                // Defaults the selection to the first image, or to null when none was found, which
                // leaves IsProfileSelected false.
                selectedProfileImage = profileImages.FirstOrDefault();
                RaisePropertyChanged(() => ProfileImages);
                RaisePropertyChanged(() => SelectedProfileImage);
                lock (syncRoot)
                {
                    IsLoading = false;
                }
            });
        }


        public bool HasElements
        {
            get
            {
                // True while loading, before any results arrive. When not loading, it is false if
                // the collection is null (never loaded) or empty.
                return isLoading || (profileImages != null && profileImages.Count > 0);
            }
        }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                RaisePropertyChanged(() => IsLoading);
                RaisePropertyChanged(() => IsProfileSelected);
                RaisePropertyChanged(() => HasElements);
            }
        }

        public bool IsProfileSelected
        {
            get
            {
                // Reports no selection while a load is running, even if an earlier selection is
                // still held.
                return !isLoading && selectedProfileImage != null;
            }
        }

        public ProfileImage SelectedProfileImage
        {
            get { return selectedProfileImage; }
            set
            {
                selectedProfileImage = value;
                RaisePropertyChanged(() => SelectedProfileImage);
                RaisePropertyChanged(() => IsProfileSelected);
            }
        }

        public ObservableCollection<ProfileImage> ProfileImages
        {
            get { return profileImages; }
            set
            {
                profileImages = value;
                RaisePropertyChanged(() => ProfileImages);
                RaisePropertyChanged(() => HasElements);
            }
        }

        /// <summary>
        /// One entry per image field definition. FieldDefinitionID has no field of its own and is
        /// the string form of FieldDefinitionGuid, so the Guid setter raises both notifications.
        /// </summary>
        public class ProfileImage : NotificationObject
        {
            private string imageTitle;
            private string organizationUnit;
            private Guid fieldDefinitionGuid;
            private ImageSource image;

            public ImageSource Image
            {
                get { return image; }
                set
                {
                    image = value;
                    RaisePropertyChanged(()=>Image);
                }
            }

            public Guid FieldDefinitionGuid
            {
                get { return fieldDefinitionGuid; }
                set
                {
                    fieldDefinitionGuid = value;
                    RaisePropertyChanged(()=>FieldDefinitionGuid);
                    RaisePropertyChanged(()=>FieldDefinitionID);
                }
            }

            public string FieldDefinitionID
            {
                get { return fieldDefinitionGuid.ToString(); }   
            }

            public string OrganizationUnit
            {
                get { return organizationUnit; }
                set
                {
                    organizationUnit = value;
                    RaisePropertyChanged(()=>OrganizationUnit);
                }
            }

            public string ImageTitle
            {
                get { return imageTitle; }
                set
                {
                    imageTitle = value;
                    RaisePropertyChanged(() => ImageTitle);
                }
            }
        }
    }
}
