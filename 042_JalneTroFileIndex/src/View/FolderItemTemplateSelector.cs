/*
 * Chooses how a folder row is displayed. A FolderViewModel whose IsDescriptionChangeable is true
 * gets InterchangeableDescriptionTemplate, any other FolderViewModel gets
 * FixedDescriptionTemplate, and items of any other type get null. Both templates are plain
 * settable properties, so a template that was never assigned is returned as null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using JalneTro.FileIndex.ViewModel;

namespace JalneTro.FileIndex.View
{
    public class FolderItemTemplateSelector : DataTemplateSelector
    {
        #region Properties

        public DataTemplate InterchangeableDescriptionTemplate { get; set; }
        public DataTemplate FixedDescriptionTemplate { get; set; }

        #endregion

        #region Overrides

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FolderViewModel viewModel = item as FolderViewModel;
            DataTemplate template = null;
            if (viewModel != null)
            {
                if (viewModel.IsDescriptionChangeable)
                {
                    template = InterchangeableDescriptionTemplate;
                }
                else
                {
                    template = FixedDescriptionTemplate;
                }
            }
            return template;
        }

        #endregion
    }
}
