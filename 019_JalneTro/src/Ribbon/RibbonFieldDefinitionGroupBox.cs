/*
 * Ribbon group for editing field definitions under the field-options header. It holds insert,
 * delete and edit buttons that start visible and enabled, plus two global buttons that start
 * enabled but collapsed. RaiseCanExecuteChanged refreshes all five buttons through their commands.
 */
using System.Windows;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core;
using JalneTro.Core.Extensions;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonFieldDefinitionGroupBox : RibbonGroupBox, IFieldDefinitionGroupBox
    {
        public RibbonFieldDefinitionGroupBox()
        {
            this.Header = JalneTro.Core.Resources.TabGroupHeaderFieldOptions;
            this.AddFieldButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonInsert, Tooltip = JalneTro.Core.Resources.RibbonButtonInsertToolTip };
            this.RemoveFieldButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonDelete, Tooltip = JalneTro.Core.Resources.RibbonButtonDeleteToolTip };
            this.FieldPropertiesButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonEdit, Tooltip = JalneTro.Core.Resources.RibbonButtonEditToolTip };
            // The two global buttons are created with Visibility.Collapsed, so they stay collapsed
            // until a caller changes their Visibility. Setting IsEnabled to true alone does not
            // change that.
            this.GlobalConfigurationsButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonOpenGlobalConfiguration, Tooltip = JalneTro.Core.Resources.RibbonButtonOpenGlobalConfigurationTooltip, Visibility = Visibility.Collapsed };
            this.GlobalTranslationButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonOpenGlobalTranslation, Tooltip = JalneTro.Core.Resources.RibbonButtonOpenGlobalConfigurationTooltip, Visibility = Visibility.Collapsed };
        }

        public IRibbonButton AddFieldButton { get; set; }
        public IRibbonButton RemoveFieldButton { get; set; }
        public IRibbonButton FieldPropertiesButton { get; set; }
        public IRibbonButton GlobalConfigurationsButton { get; set; }
        public IRibbonButton GlobalTranslationButton { get; set; }

        /// <summary>
        /// Collapsed buttons are refreshed too. Each check looks only at whether a Command exists,
        /// not at the button's visibility or enabled state, and a button with a null Command is
        /// skipped.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (this.AddFieldButton.Command != null)
            {
                this.AddFieldButton.Command.RaiseCanExecuteChanged();
            }
            if (this.RemoveFieldButton.Command != null)
            {
                this.RemoveFieldButton.Command.RaiseCanExecuteChanged();
            }
            if (this.FieldPropertiesButton.Command != null)
            {
                this.FieldPropertiesButton.Command.RaiseCanExecuteChanged();
            }
            if (this.GlobalConfigurationsButton.Command != null)
            {
                this.GlobalConfigurationsButton.Command.RaiseCanExecuteChanged();
            }
            if (this.GlobalTranslationButton.Command != null)
            {
                this.GlobalTranslationButton.Command.RaiseCanExecuteChanged();
            }
        }
    }
}
