/*
 * Ribbon tab exported into "RibbonRegion" as one shared instance, placed by sort hint "4" among
 * the other ribbon views. Its DataContext is the imported view model, and selecting the tab runs
 * the controller's command that shows the settings view.
 */
using JalneTro.Core;
using JalneTro.Setting.Controller;
using JalneTro.Setting.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.Regions;

namespace JalneTro.Setting.Views
{
	/// <summary>
	/// Interaction logic for SettingRibbonTab.xaml
	/// </summary>
	[ViewExport(RegionName = "RibbonRegion")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ViewSortHint("4")]
	public partial class SettingRibbonTab
	{
		/// <summary>
		/// Filled by MEF composition after construction, so it can't be used from the constructor.
		/// </summary>
		[Import]
		private SettingController controller;

		public SettingRibbonTab()
		{
			InitializeComponent();
		}

		[Import]
		public SettingRibbonTabViewModel ViewModel
		{
			get { return this.DataContext as SettingRibbonTabViewModel; }
			set { this.DataContext = value; }
		}

		protected override void OnSelected(RoutedEventArgs e)
		{
			// The base call keeps the normal tab selection behaviour before the settings view is
			// requested.
			base.OnSelected(e);

			this.controller.ShowSettingViewCommand.Execute();
		}

	}
}
