/*
 * Shared view-model base for one editable field, wrapping a FieldContainer whose Field carries the
 * inheritance state: Inherited, Locked, Level, owner ids and inherited values. Commands such as
 * Lock and TransferFromFather change Field directly and then call MarkUnderlyingFieldAsChanged.
 * That method stamps the sync command, copies the state back into the view-model properties
 * through MapFromUnderlyingField, and invokes the OnChange callback. Derived classes override
 * MapFromUnderlyingField to refresh their own value, while ToolTip and the Can checks read the
 * same Field state to explain and gate these actions.
 */
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Globalization;

namespace JalneTro.Organization.ViewModels.Fields
{
    public abstract class FieldBaseViewModel : BaseViewModel
    {
        public FieldBaseViewModel(Action onChange, FieldContainer fieldContainer, FieldUIFactory.Context context, int defaultDocLcid, IFieldOptionsGroupBox ribbonFieldOptionsGroupBox)
        {
            this.OnChange = onChange;
            this.UnderlyingFieldContainer = fieldContainer;
            this.Context = context;
            this.DefaultDocLcid = defaultDocLcid;
            this.RibbonFieldOptionsGroupBox = ribbonFieldOptionsGroupBox;
        }

        /// <summary>
        /// Callback invoked after each change of the underlying field; it may be null.
        /// </summary>
        public Action OnChange { get; internal set; }

        public bool Inherited { get; internal set; }

        public bool Locked { get; internal set; }

        /// <summary>
        /// Set in MapFromUnderlyingField: true when the field is locked at a Level above zero.
        /// </summary>
        public bool LockedFromInheritedField { get; internal set; }

        public FieldUIFactory.Context Context { get; internal set; }

        public int DefaultDocLcid { get; }

        public FieldContainer UnderlyingFieldContainer { get; internal set; }

        public IFieldOptionsGroupBox RibbonFieldOptionsGroupBox { get; }

        /// <summary>
        /// Builds a localized explanation from the field type and its inheritance state; the first
        /// matching rule wins.
        /// </summary>
        public string ToolTip
        {
            get
            {
                // Any field type other than text, image or checkbox falls back to the text
                // wording.
                var fieldName = this.UnderlyingFieldContainer.Field.FieldType == FieldTypeEnum.Text ? Core.Resources.FieldThisText
                                    : this.UnderlyingFieldContainer.Field.FieldType == FieldTypeEnum.Image ? Core.Resources.FieldThisImage
                                    : this.UnderlyingFieldContainer.Field.FieldType == FieldTypeEnum.Checkbox ? Core.Resources.FieldThisCheckbox : Core.Resources.FieldThisText;

                // Because && binds tighter than ||, a field with an empty OwnerId counts as
                // defined here whatever its Locked and Inherited flags are.
                if (!this.UnderlyingFieldContainer.Field.Locked && !this.UnderlyingFieldContainer.Field.Inherited || this.UnderlyingFieldContainer.Field.OwnerId == Guid.Empty)
                {
                    return string.Format(Core.Resources.FieldHereDefine, fieldName);
                }

                if (this.Locked && !this.Inherited)
                {
                    return string.Format(Core.Resources.FieldHereDefineLocked, fieldName);
                }

                // A non-positive inherited LCID cannot be turned into a culture name, so a generic
                // text is returned before GetCultureInfo is called.
                if (this.UnderlyingFieldContainer.Field.InheritedLCID <= 0)
                {
                    return Core.Resources.FieldUnknownLanguage;
                }

                var cultureName = CultureInfo.GetCultureInfo(this.UnderlyingFieldContainer.Field.InheritedLCID).DisplayName;
                // Each of the three Context values returns inside this switch; a ForUsers field
                // returns for both lock states, so only a Level other than 0 reaches the checks
                // below.
                if (this.UnderlyingFieldContainer.Field.Level == 0)
                {
                    switch (this.Context)
                    {
                        case FieldUIFactory.Context.ForProfiles:
                            return string.Format(Core.Resources.FieldStandartLanguageProfil, fieldName, cultureName);
                        case FieldUIFactory.Context.ForOrganizations:
                            return string.Format(Core.Resources.FieldStandartLanguageOrganization, fieldName, cultureName);
                        case FieldUIFactory.Context.ForUsers:
                            if (!this.Locked)
                            {
                                return string.Format(Core.Resources.FieldUserLanguageSave, fieldName, cultureName);
                            }

                            if (this.Locked)
                            {
                                return string.Format(Core.Resources.FieldUserLanguageSaveAndLocked, fieldName, cultureName);
                            }

                            break;
                    }
                }

                // Fields away from level 0 are worded first by whether they belong to an
                // organization unit, then by lock state.
                if (this.UnderlyingFieldContainer.Field.PartOf == FieldPartOfEnum.OrganizationUnit)
                {
                    return !this.Locked
                            ? string.Format(Core.Resources.FieldLanguageOrganization, fieldName, cultureName)
                            : string.Format(Core.Resources.FieldLanguageOrganizationSave, fieldName, cultureName);
                }

                return !this.Locked
                            ? string.Format(Core.Resources.FieldUserLanguage, fieldName, cultureName)
                            : string.Format(Core.Resources.FieldUserLanguageSaveAndLockedDefine, fieldName, cultureName);
            }
        }

        /// <summary>
        /// Profiles never allow locking. Elsewhere, a field already locked by inheritance cannot be
        /// locked again, and an inherited field can be locked only when its owner equals the
        /// inherited owner.
        /// </summary>
        public bool CanFieldBeLocked()
        {
            if (this.Context == FieldUIFactory.Context.ForProfiles)
            {
                return false;
            }

            if (this.Locked && this.Inherited)
            {
                return false;
            }

            return !this.Inherited || this.UnderlyingFieldContainer.Field.OwnerId == this.UnderlyingFieldContainer.Field.InheritedOwnerId;
        }

        /// <summary>
        /// In the user context, a field in the default document language cannot be reset. Otherwise
        /// a reset is offered only for a field that is not locked, not inherited and not scheduled.
        /// </summary>
        public bool CanFieldBeTransferedFromFather()
        {
            if (this.Context == FieldUIFactory.Context.ForUsers && this.UnderlyingFieldContainer.Field.LCID == this.DefaultDocLcid)
            {
                return false;
            }

            return !this.UnderlyingFieldContainer.Field.Locked && !this.UnderlyingFieldContainer.Field.Inherited && !this.UnderlyingFieldContainer.Field.IsScheduled;
        }

        /// <summary>
        /// Toggles the lock: unlocking only clears Locked, while locking also makes the field local
        /// (not inherited, Level 0). Both outcomes are marked for Save.
        /// </summary>
        public void Lock()
        {
            if (this.UnderlyingFieldContainer.Field.Locked)
            {
                this.UnderlyingFieldContainer.Field.Locked = false;
            }
            else
            {
                this.UnderlyingFieldContainer.Field.Locked = true;
                this.UnderlyingFieldContainer.Field.Inherited = false;
                this.UnderlyingFieldContainer.Field.Level = 0;
            }

            this.MarkUnderlyingFieldAsChanged(Shared.Enum.SyncCommandEnum.Save);
        }

        public void TransferFromFather()
        {
            // int.MaxValue is above zero, so a field that becomes locked after this reset counts
            // as LockedFromInheritedField.
            this.UnderlyingFieldContainer.Field.Level = int.MaxValue;

            // Only the value slot that matches the field type is copied from its inherited
            // counterpart.
            if (this.UnderlyingFieldContainer.Field.FieldType == FieldTypeEnum.Text)
            {
                this.UnderlyingFieldContainer.Field.Text = this.UnderlyingFieldContainer.Field.InheritedText;
            }

            if (this.UnderlyingFieldContainer.Field.FieldType == FieldTypeEnum.Checkbox)
            {
                this.UnderlyingFieldContainer.Field.Checked = this.UnderlyingFieldContainer.Field.InheritedChecked;
            }

            if (this.UnderlyingFieldContainer.Field.FieldType == FieldTypeEnum.Image)
            {
                this.UnderlyingFieldContainer.Blob = this.UnderlyingFieldContainer.InheritedBlob;
            }

            this.UnderlyingFieldContainer.Field.Inherited = true;
            // A reset is reported with the Delete command, whereas the edit paths use Save.
            this.MarkUnderlyingFieldAsChanged(Shared.Enum.SyncCommandEnum.Delete);
        }

        /// <summary>
        /// The command is set first, then the properties are refreshed from Field, and OnChange
        /// runs last so its listeners see the updated view model.
        /// </summary>
        protected void MarkUnderlyingFieldAsChanged(SyncCommandEnum syncCommand)
        {
            this.UnderlyingFieldContainer.Field.Command = syncCommand;
            this.MapFromUnderlyingField();
            this.OnChange?.Invoke();
        }

        /// <summary>
        /// Copies Inherited and Locked from Field and raises notifications, including one for
        /// ToolTip, whose text depends on them. Derived overrides call this before refreshing their
        /// own value.
        /// </summary>
        protected virtual void MapFromUnderlyingField()
        {
            this.Inherited = this.UnderlyingFieldContainer.Field.Inherited;
            this.RaisePropertyChanged(nameof(this.Inherited));
            this.Locked = this.UnderlyingFieldContainer.Field.Locked;
            this.RaisePropertyChanged(nameof(this.Locked));
            this.LockedFromInheritedField = this.UnderlyingFieldContainer.Field.Locked && this.UnderlyingFieldContainer.Field.Level > 0;
            this.RaisePropertyChanged(nameof(this.LockedFromInheritedField));
            this.RaisePropertyChanged(nameof(this.ToolTip));
        }
    }
}
