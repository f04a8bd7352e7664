/*
 * Holds the three ribbon group boxes used by setting controllers and installs them into the shared
 * settings ribbon tab. Each controller has its own instances, so BindRibbon has to run again
 * whenever a controller becomes active.
 */
namespace JalneTro.Setting.Controller
{
    using JalneTro.Controls;
    using JalneTro.Ribbon;
    using JalneTro.Ribbon.Interface;
    using JalneTro.Setting.ViewModels;

    public class ControllerBase : BaseModel
    {
        protected readonly SettingRibbonTabViewModel ribbonTab;
        protected readonly RibbonEditCustomizableFieldsGroupBox ribbonEditCustomizableFieldsGroupBox = new RibbonEditCustomizableFieldsGroupBox();
        protected readonly RibbonFieldDefinitionGroupBox ribbonFieldDefinitionGroupBox = new RibbonFieldDefinitionGroupBox();
        protected readonly RibbonGlobalSecurityGroupBox ribbonGlobalSecurityGroupBox = new RibbonGlobalSecurityGroupBox();

        public ControllerBase(SettingRibbonTabViewModel ribbonTab)
        {
            this.ribbonTab = ribbonTab;
        }

        /// <summary>
        /// Replaces the group boxes the adapter holds with this instance's three.
        /// </summary>
        protected void BindRibbon()
        {
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IEditCustomizableFieldsGroupBoxAction>(this.ribbonEditCustomizableFieldsGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IFieldDefinitionGroupBox>(this.ribbonFieldDefinitionGroupBox);
            this.ribbonTab.Adapter.SetGroupBoxViewModel<IGlobalSecurityGroupBox>(this.ribbonGlobalSecurityGroupBox);
        }
    }
}
