/*
 * Drives the settings page for administering tags. It loads tags from the repository into item
 * view models, tracks unsaved edits, saves or reverts them through ribbon buttons, and counts on a
 * background task how often published templates use each tag. Every item's PropertyChanged is
 * forwarded so that an item marked changed sets the page's Changed flag. That flag enables Save
 * and Cancel. Save writes or deletes each changed tag, publishes a TagUpdateEvent for each write
 * and delete, and then reloads. Each load clears Changed and starts a new usage count, and leaving
 * the page cancels the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using JalneTro.Controls.ColorControls;
using JalneTro.Core.JalneTroService;
using JalneTro.Core;
using Resources = JalneTro.Core.Resources;
using JalneTro.Core.Repository;
using JalneTro.Ribbon;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Events;
using JalneTro.Shared.Repository;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Settings;
using JalneTro.Shared.Helper;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Setting.ViewModels;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using JalneTro.Controls;
using Microsoft.Practices.Prism.Regions;

namespace JalneTro.Setting.ViewModels
{
    [Export]
    public class TagAdministrationsViewModel : BaseModel, IConfirmNavigationRequest, INavigationAware
    {
        private readonly IRepositoryProxy repositoryProxy;

        /// <summary>
        /// The ribbon group boxes belong to this view model; their commands are set in the
        /// constructor, and OnNavigatedTo hands them to the ribbon tab.
        /// </summary>
        private readonly RibbonEditCustomizableFieldsGroupBox ribbonEditCustomizableFieldsGroupBox = new RibbonEditCustomizableFieldsGroupBox();
        private readonly RibbonFieldDefinitionGroupBox fieldDefinitionGroupBox = new RibbonFieldDefinitionGroupBox();

        private ObservableCollection<TagItemViewModel> tags;
        private SettingRibbonTabViewModel ribbonTab;

        private IEventAggregator eventAggregator;
        private bool changed;
        private TagItemViewModel selectedTag;
        private CancellationTokenSource _tagUsageCancellationToken;

        public event EventHandler TagAdded;

        [ImportingConstructor]
        public TagAdministrationsViewModel(IRepositoryProxy repositoryProxy, SettingRibbonTabViewModel ribbonTab)
        {
            this.repositoryProxy = repositoryProxy;
            this.ribbonTab = ribbonTab;

            this.eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // The color choices are built once from the skin color definitions and stay the same
            // for the page's lifetime.
            this.AvailableColors = new ObservableCollection<ColorItem>(SkinColorDefintions.SkinColors.Select(scd => new ColorItem(scd.Color, scd.LocalizedName)));

            this.ribbonEditCustomizableFieldsGroupBox.SaveButton.Command = new DelegateCommand(Save, CanSave);
            this.ribbonEditCustomizableFieldsGroupBox.CancelButton.Command = new DelegateCommand(Cancel, CanCancel);

            this.fieldDefinitionGroupBox.AddFieldButton.Command = new DelegateCommand(Add, CanAdd);
            this.fieldDefinitionGroupBox.RemoveFieldButton.Command = new DelegateCommand(Delete, CanDelete);
            this.fieldDefinitionGroupBox.FieldPropertiesButton.IsEnabled = false;
        }

        private void Delete()
        {
            //for now we just support undelete if not saved, because TCs are allowed to configure tags, even if used in templates
            if (ShowTagIsUsedWarning())
            {
                // Toggles the mark, so a second Delete on the same tag undoes the first; nothing
                // is removed until Save.
                SelectedTag.IsDeleted = !SelectedTag.IsDeleted;
            }
        }

        private bool ShowTagIsUsedWarning()
        {
            return true;
        }

        private bool CanDelete()
        {
            return SelectedTag != null;
        }

        private bool CanAdd()
        {
            return true;
        }

        private void Add()
        {
            // A new tag starts with Changed and IsNew set, so Save stores it. If it is marked
            // deleted before saving, IsNew keeps it from being sent to DeleteTag.
            var result = new TagItemViewModel()
            {
                Color = null,
                Description = String.Empty,
                Id = Guid.NewGuid(),
                Name = String.Empty,
                Changed = true,
                IsNew = true,
                Usage = Resources.TagAdministrationNoUsage,
                IsActive = true,
            };

            // Subscribed after the initializer has run, so the initial assignments do not reach
            // Result_PropertyChanged; Changed is set explicitly below instead.
            result.PropertyChanged += Result_PropertyChanged;
            Tags.Add(result);

            this.TagAdded?.Invoke(result, EventArgs.Empty);

            Changed = true; //make sure, with list changed it shall save a new tag        
        }

        private bool CanCancel()
        {
            return Changed;
        }

        private void Cancel()
        {
            // Reloading from the repository discards every unsaved edit, including new tags and
            // delete marks.
            LoadTagList();
        }

        private bool CanSave()
        {
            return Changed;
        }

        private void Save()
        {
            // Three cases: a changed tag that is not deleted is added or updated. A deleted tag
            // that was already stored is deleted. A deleted tag that was never stored is dropped
            // without any repository call.
            var changedItems = Tags.Where(t => t.Changed);
            foreach (var changedTag in changedItems)
            {
                var tagItem = new TagItem();
                // RawColor gives "#RRGGBB" without alpha, or an empty string when the tag has no
                // color.
                tagItem.Color = changedTag.RawColor;
                tagItem.Description = changedTag.Description;
                tagItem.Id = changedTag.Id;
                tagItem.Name = changedTag.Name;

                if (changedTag.IsDeleted == false)
                {
                    this.repositoryProxy.AddOrUpdateTag(tagItem);
                    var tagUpdateEvent = new TagUpdateEventArgs(tagItem, TagUpdateEventArgs.EventType.InsertedOrUpdated);
                    this.eventAggregator.GetEvent<TagUpdateEvent>().Publish(tagUpdateEvent);
                }
                else if (changedTag.IsNew == false)
                {
                    this.repositoryProxy.DeleteTag(tagItem.Id);
                    var tagUpdateEvent = new TagUpdateEventArgs(tagItem, TagUpdateEventArgs.EventType.Deleted);
                    this.eventAggregator.GetEvent<TagUpdateEvent>().Publish(tagUpdateEvent);
                }
            }

            // The list is rebuilt from the repository, so it shows the stored state and Changed is
            // cleared.
            LoadTagList();
        }

        private void LoadTagList()
        {
            Tags = new ObservableCollection<TagItemViewModel>(repositoryProxy.GetTags()
                .Select(
                    dt =>
                    {
                        // The item's own handler sets its Changed while the other properties are
                        // assigned, so Changed = false is assigned last in the initializer to
                        // reset it.
                        var tagViewModel = new TagItemViewModel
                        {
                            Name = dt.Name,
                            Description = dt.Description,
                            RawColor = dt.Color,
                            Id = dt.Id,
                            Changed = false
                        };
                        // Subscribed only after initialization, so loading does not mark the page
                        // as changed.
                        tagViewModel.PropertyChanged += Result_PropertyChanged;
                        return tagViewModel;
                    }));

            Changed = false;
            // A new token source for every load. The usage task reads this field while it runs,
            // and OnNavigatedFrom cancels through it.
            _tagUsageCancellationToken = new CancellationTokenSource();

            AsyncLoadUsage();
        }

        /// <summary>
        /// Handles a property changed in a tag view model that the whole tag administration is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> args.</param>
        private void Result_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches the "Changed" notification that items raise whenever they consider
            // themselves edited.
            if (e.PropertyName.StartsWith("Changed"))
            {
                // Set tag admin as changed if a tag under edit has been changed.
                Changed = true;
            }
        }

        public ObservableCollection<TagItemViewModel> Tags
        {
            get
            {
                return this.tags;
            }

            private set
            {
                this.tags = value;
                // The whole collection is replaced on each load, so bindings pick up the new list
                // through this notification.
                this.RaisePropertyChanged(() => Tags);
            }
        }

        public ObservableCollection<ColorItem> AvailableColors
        {
            get;
            private set;
        }

        public bool Changed
        {
            get
            {
                return this.changed;
            }

            set
            {
                this.changed = value;
                // Save and Cancel both depend on this flag, so their commands are told to
                // re-evaluate whenever it is set.
                this.RaisePropertyChanged(() => Changed);
                ((DelegateCommandBase)this.ribbonEditCustomizableFieldsGroupBox.SaveButton.Command).RaiseCanExecuteChanged();
                ((DelegateCommandBase)this.ribbonEditCustomizableFieldsGroupBox.CancelButton.Command).RaiseCanExecuteChanged();
            }
        }


        public TagItemViewModel SelectedTag
        {
            get
            {
                return this.selectedTag;
            }

            set
            {
                this.selectedTag = value;
                // Remove needs a selection, so its command re-evaluates with every selection
                // change.
                this.RaisePropertyChanged(() => SelectedTag);
                ((DelegateCommandBase)this.fieldDefinitionGroupBox.RemoveFieldButton.Command).RaiseCanExecuteChanged();
            }
        }

        #region IConfirmNavigationRequest

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "1",
            Justification = "Delegat which can be executed only by Prism framwork internaly.")]
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Navigation away is always confirmed, even while edits are unsaved.
            continuationCallback(true);
        }

        #endregion

        #region INavigationAware

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Attached again on every navigation, so the ribbon shows this page's buttons.
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IEditCustomizableFieldsGroupBoxAction>(this.ribbonEditCustomizableFieldsGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IFieldDefinitionGroupBox>(fieldDefinitionGroupBox);

            LoadTagList();
        }

        private void AsyncLoadUsage()
        {
            // A snapshot of the current items. A later reload that replaces Tags does not affect
            // the count, and the results are written to these item objects.
            var copiedList = this.Tags.ToList();
            // Captured on the calling thread, which is expected to be the UI thread, before the
            // work moves to the thread pool.
            var uiDispatcher = Dispatcher.CurrentDispatcher;
            var asyncTask = new Task(() =>
            {
                // Counts one per occurrence, so a tag listed in three published templates gets 3.
                Dictionary<Guid, int> templateTagUsage = new Dictionary<Guid, int>();
                foreach (Template template in this.repositoryProxy.GetPublishedTemplatesOrdered())
                {
                    foreach (TagItem tagItem in template.TagItems)
                    {
                        if (templateTagUsage.ContainsKey(tagItem.Id))
                        {
                            templateTagUsage[tagItem.Id]++;
                        }
                        else
                        {
                            templateTagUsage.Add(tagItem.Id, 1);
                        }
                    }

                    // Checked after each template. A cancelled count stops without touching the
                    // UI.
                    if (_tagUsageCancellationToken.IsCancellationRequested)
                        return;
                }

                Action refreshUi = () =>
                {
                    foreach (var tagItemViewModel in copiedList)
                    {
                        int count;
                        // TryGetValue leaves 0 for a tag that no template uses, which selects the
                        // "no usage" text.
                        templateTagUsage.TryGetValue(tagItemViewModel.Id, out count);
                        tagItemViewModel.Usage = count == 0 ? Resources.TagAdministrationNoUsage : String.Format(Resources.TagAdministrationUsageFormat, count);
                        tagItemViewModel.UsageDetails = String.Format(Resources.TagAdministrationUsageDetailFormat, count);
                    }
                };

                // The item properties are updated on the UI thread. Usage and UsageDetails
                // notifications do not mark items as changed.
                uiDispatcher.BeginInvoke(refreshUi);
            });
            asyncTask.Start();
        }

        #endregion
        #region implementation of INavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Stops a count still in progress; the next navigation to the page starts a new one
            // through LoadTagList.
            _tagUsageCancellationToken.Cancel();
        }

        #endregion
    }
}
