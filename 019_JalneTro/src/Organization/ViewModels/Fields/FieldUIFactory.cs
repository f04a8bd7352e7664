/*
 * Turns field definitions and their stored values into grouped row view models for one column of
 * the field editor. BuildGroupsForColumn walks the active definitions ordered by Row, then Sort,
 * and starts a new group whenever the localized group title changes. It creates a text, image or
 * checkbox row for each definition, or places a text field beside the previous one when both share
 * a Row. Group and row titles come from GetLocalizedTextFor, which falls back from the exact UI
 * language to a sibling culture and then to the invariant entry. Every field view model receives
 * the same onChange callback, context and default document language.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace JalneTro.Organization.ViewModels.Fields
{
    public static class FieldUIFactory
    {
        /// <summary>
        /// Editing context passed to each field view model; it selects the tooltip wording and the
        /// lock and reset rules.
        /// </summary>
        public enum Context
        {
            ForOrganizations,
            ForUsers,
            ForProfiles
        }

        public static List<FieldGroupViewModel> BuildGroupsForColumn(
            List<FieldContainer> fieldContainers,
            Dictionary<Guid, FieldDefinition> fieldDefinitions,
            int defaultDocLcid,
            int currentUiLcid,
            Action onChange,
            Context viewMode,
            Image defaultImage,
            IFieldOptionsGroupBox ribbonFieldOptionsGroupBox)
        {
            var result = new List<FieldGroupViewModel>();
            // Starts below any real Row, so the first definition always begins a new row.
            int lastRow = int.MinValue;
            foreach (var fieldDef in fieldDefinitions.Where(x => x.Value.Active).OrderBy(x => x.Value.Row).ThenBy(x => x.Value.Sort))
            {
                var groupName = GetFieldGroup(fieldDef.Value, currentUiLcid);
                var lastGroupEntry = result.LastOrDefault();
                // Groups form from consecutive definitions only: group titles A, B, A produce
                // three groups.
                if (lastGroupEntry == null || lastGroupEntry.Title != groupName)
                {
                    var group = new FieldGroupViewModel();
                    group.Title = groupName;
                    result.Add(group);
                    lastGroupEntry = group;
                }

                // A newly started group has no row list yet, so it is created on first use.
                if (lastGroupEntry.Rows == null)
                {
                    lastGroupEntry.Rows = new List<FieldBaseRowViewModel>();
                }

                // Single requires exactly one container per active definition and throws when none
                // or several match.
                var fieldData = fieldContainers.Single(x => x.Field.FieldDefinitionId == fieldDef.Key);
                // A definition that shares the previous Row in the same group becomes the
                // secondary field of that text row. If that row is not a text row, the field gets
                // no view model, and a third definition on the same Row replaces the secondary
                // field. In a freshly started group, the definition gets its own row.
                if (fieldDef.Value.Row == lastRow && lastGroupEntry.Rows.Count > 0)
                {
                    var textRow = lastGroupEntry.Rows.Last() as FieldTextRowViewModel;
                    if (textRow != null)
                    {
                        textRow.SecondaryField = new FieldTextViewModel(onChange, fieldData, fieldDef.Value, viewMode, defaultDocLcid, ribbonFieldOptionsGroupBox);
                    }
                }
                else
                {
                    switch (fieldDef.Value.FieldType)
                    {
                        case FieldTypeEnum.Text:
                            {
                                var fieldRow = new FieldTextRowViewModel();
                                fieldRow.Title = GetFieldTitle(fieldDef.Value, currentUiLcid);
                                fieldRow.Field = new FieldTextViewModel(onChange, fieldData, fieldDef.Value, viewMode, defaultDocLcid, ribbonFieldOptionsGroupBox);
                                lastGroupEntry.Rows.Add(fieldRow);
                                break;
                            }

                        case FieldTypeEnum.Image:
                            {
                                var fieldRow = new FieldImageRowViewModel();
                                fieldRow.Title = GetFieldTitle(fieldDef.Value, currentUiLcid);
                                fieldRow.Field = new FieldImageViewModel(onChange, fieldData, defaultImage, viewMode, defaultDocLcid, ribbonFieldOptionsGroupBox);
                                lastGroupEntry.Rows.Add(fieldRow);
                                break;
                            }

                        case FieldTypeEnum.Checkbox:
                            {
                                var fieldRow = new FieldCheckboxRowViewModel();
                                fieldRow.Title = GetFieldTitle(fieldDef.Value, currentUiLcid);
                                fieldRow.Field = new FieldCheckboxViewModel(onChange, fieldData, viewMode, defaultDocLcid, ribbonFieldOptionsGroupBox);
                                lastGroupEntry.Rows.Add(fieldRow);
                            }

                            break;

                        default:
                            // Unknown types are only traced, and the definition still updates
                            // lastRow.
                            Trace.WriteLine("Unkown FieldType detected: " + fieldDef.Value.FieldType);
                            break;
                    }
                }

                // Updated for every definition, including those merged into a row or skipped.
                lastRow = fieldDef.Value.Row;
            }

            return result;
        }

        private static string GetFieldGroup(FieldDefinition fieldDefinition, int uiLcid)
        {
            return fieldDefinition == null ? string.Empty : GetLocalizedTextFor(fieldDefinition.Group, uiLcid);
        }

        /// <summary>
        /// Blank texts are dropped first so they can never be chosen. Example: for a de-DE UI
        /// culture with entries only for de-AT and the invariant culture, there is no exact match,
        /// so de-AT is returned because it shares the parent de. If nothing matches, an empty
        /// string is returned.
        /// </summary>
        private static string GetLocalizedTextFor(Dictionary<int, string> localizedDictionary, int uiLcid)
        {
            var uiCultureLcid = uiLcid;
            var invariantLcid = CultureInfo.InvariantCulture.LCID;
            var localizedText = localizedDictionary.Where(x => !string.IsNullOrWhiteSpace(x.Value)).ToDictionary(x => x.Key, x => x.Value);
            if (localizedText.ContainsKey(uiCultureLcid))
            {
                return localizedText[uiCultureLcid];
            }

            var uiCulture = new CultureInfo(uiCultureLcid);
            foreach (var text in localizedText)
            {
                var textCulture = new CultureInfo(text.Key);
                // Sibling match: the first entry, in dictionary order, whose culture has the same
                // parent as the UI culture.
                if (uiCulture.Parent.LCID == textCulture.Parent.LCID)
                {
                    return text.Value;
                }
            }

            if (localizedText.ContainsKey(invariantLcid))
            {
                return localizedText[invariantLcid];
            }

            return string.Empty;
        }

        /// <summary>
        /// A blank localized title falls back to the definition's FieldId.
        /// </summary>
        private static string GetFieldTitle(FieldDefinition fieldDefinition, int uiLcid)
        {
            if (fieldDefinition == null)
            {
                return string.Empty;
            }

            var title = GetLocalizedTextFor(fieldDefinition.Title, uiLcid);
            if (string.IsNullOrWhiteSpace(title))
            {
                title = fieldDefinition.FieldId;
            }

            return title;
        }
    }

    /// <summary>
    /// Text row that can hold a second text field sharing the same Row; BuildGroupsForColumn fills
    /// SecondaryField.
    /// </summary>
    public class FieldTextRowViewModel : FieldBaseRowViewModel
    {
        public FieldTextViewModel Field { get; set; }

        public FieldTextViewModel SecondaryField { get; set; }

        public bool HasSecondaryField => this.SecondaryField != null;
    }
}
