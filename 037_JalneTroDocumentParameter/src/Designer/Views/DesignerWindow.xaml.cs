/*
 * Hosts a form designer. The view model holds the configuration text, the undo history and the
 * selection, while the window owns a tab control of view tabs followed by two fixed tabs, Settings
 * and Add View. Every view tab's events go to the same handlers, and nearly every edit ends in
 * OnItemChanged, which passes all view tabs to the view model to rebuild the configuration. A
 * window built from a configuration keeps that configuration's text. On close it compares that
 * text with the current XML and offers save, discard or cancel unless a save already set
 * isClosing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalneTro.DocumentParameter.Designer.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.DocumentParameter.Designer.Models;
using JalneTro.DocumentParameter.Designer.Providers;
using JalneTro.DocumentParameter.Designer.ViewModels;
using JalneTro.DocumentParameter.ViewComponents;
using JalneTro.UI.Components.Shared.MessageBox;
using FontAwesome.WPF;
using ServerResources = JalneTro.Server.DocumentParameter.Resources.Resources;

namespace JalneTro.DocumentParameter.Designer.Views
{
	/// <summary>
	/// Interaction logic for DesignerWindow.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class DesignerWindow
	{
		private readonly DesignerViewModel designerViewModel;
		private DesignerViewTabItem CurrentDesignerViewItem { get; set; }
		private DesignerViewItemViewModel CurrentDesignerViewModel => CurrentDesignerViewItem?.ViewModel;
		/// <summary>
		/// A new list is built on each read. Subtracting its count of two from the tab count gives
		/// the number of view tabs, e.g. [A, B, Settings, Add] gives 2.
		/// </summary>
		private List<TabItem> SpecialTabs => new List<TabItem> { SettingsTab, AddViewTab };
		/// <summary>
		/// This stays null when no configuration is given, so Window_Closing then prompts whenever
		/// the XML is not null.
		/// </summary>
		private readonly string originalConfig;

		/// <summary>
		/// Set by Save or by a choice in the close prompt, so the Closing handler that runs again
		/// does not prompt a second time.
		/// </summary>
		private bool isClosing;

		private DesignerWindow()
		{
			InitializeComponent();

			// Runs before the view model exists and before the first OnItemChanged records a
			// state.
			ConfigurationProvider.InitHistory();

			designerViewModel = new DesignerViewModel();
			designerViewModel.ClearTabItems += OnClearTabItems;
			designerViewModel.AddTab += OnAddTab;
			designerViewModel.ShowErrorMessage += OnShowErrorMessage;
			designerViewModel.ScriptValueChanged += value =>
			{
				ScriptEditor.Text = value ?? string.Empty;
			};
			designerViewModel.DataSourcesValueChanged += value =>
			{
				DataSourcesEditor.Text = value ?? String.Empty;
			};
			SettingsTab.DataContext = designerViewModel;
			ToolboxList.DataContext = designerViewModel;
			HistoryControlsPanel.DataContext = designerViewModel;
			PropertiesGrid.DataContext = designerViewModel;

			designerViewModel.ItemChanged += OnItemChanged;

			// The first tab from XAML must be a DesignerViewTabItem, or this cast throws. It gets
			// the same handlers that OnAddTab wires on new tabs.
			CurrentDesignerViewItem = (DesignerViewTabItem) ViewsTabControl.Items[0];

			CurrentDesignerViewItem.OnViewDelete += OnDeleteView;
			CurrentDesignerViewItem.OnViewGotFocus += OnSwitchView;
			CurrentDesignerViewItem.ItemChanged += OnItemChanged;
			CurrentDesignerViewItem.SelectedControlChanged += OnSelectedControlChanged;
			CurrentDesignerViewItem.SelectedRowChanged += OnSelectedControlChanged;

			// Builds the initial configuration from that first tab and records it in history.
			OnItemChanged(null);

			ShowGridLinesCheckBox.IsChecked = true;
		}

		public DesignerWindow(Configuration configuration) : this()
		{
			if (configuration != null)
			{
				designerViewModel.GenerateViewFromConfiguration(configuration);
				// History is cleared after the view model is built from the configuration, so the
				// loaded state is the starting point for undo.
				ConfigurationProvider.ClearHistory();
				// Compared as a string with XmlSourceCode when the window closes.
				originalConfig = configuration.ToString();
			}
		}

		private void OnShowErrorMessage(string message)
		{
			// A null or empty message falls back to the generic error text.
			message = string.IsNullOrEmpty(message)
				? ServerResources.Designer_Error_Text
				: string.Format(ServerResources.Designer_Error_Message, message);

			// Before the window is shown (a configuration it is built from), it can't own the message.
			GenericMessageBox.ShowDialog<bool>(IsLoaded ? this : null, ServerResources.Designer_Error_Title, message)
				.WithButton(ServerResources.ButtonOK, true)
				.Show();
		}

		public string GetXmlConfiguration()
		{
			return designerViewModel.XmlSourceCode;
		}

		private void ToolboxListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var selectedItem = ToolboxList.SelectedItem?.GetType();
			if (selectedItem != null)
			{
				// The drag payload is the full type name of the selected toolbox item, as a
				// string.
				DragDrop.DoDragDrop(ToolboxList, selectedItem.ToString(), DragDropEffects.Copy);
			}
		}

		private void DeleteElementButtonClick(object sender, RoutedEventArgs e)
		{
			designerViewModel.DeleteSelectedElement();
			OnItemChanged(null);
		}

		private void AddViewTabGotFocus(object sender, RoutedEventArgs e)
		{
			// Selecting the Add View tab creates a view tab before the fixed tabs and focuses it,
			// so the Add View tab does not stay selected.
			CurrentDesignerViewItem = OnAddTab();
		}

		private void OnDeleteView(DesignerViewTabItem item)
		{
			var index = ViewsTabControl.Items.IndexOf(item);
			// When the deleted tab is the only view tab, a fresh one is added first so at least
			// one view always remains.
			if (ViewsTabControl.Items.Count - SpecialTabs.Count <= 1)
			{
				CurrentDesignerViewItem = OnAddTab();
			}
			else
			{
				// Focus moves to the previous tab, or to the second tab when the first is deleted.
				// E.g. deleting A at index 0 of [A, B, Settings, Add] selects B at index 1, then
				// removes A.
				index = index == 0 ? 1 : index - 1;
				CurrentDesignerViewItem = (DesignerViewTabItem) ViewsTabControl.Items[index];
				CurrentDesignerViewItem.Focus();
			}

			ViewsTabControl.Items.Remove(item);
		}

		private void OnSwitchView(DesignerViewTabItem item)
		{
			// View tabs show base controls in the toolbox, while the Settings tab switches it to
			// custom data nodes.
			designerViewModel.SwitchToolboxElements(ParameterType.BaseControl);

			CurrentDesignerViewItem = item;

			// Restores the new view's own selection, or null when it has none.
			designerViewModel.SelectedControl = CurrentDesignerViewModel?.SelectedElement?.Control;
		}

		private void OnItemChanged(DesignerViewTabItem designerViewItem, bool populateHistory = true)
		{
			// Whatever tab raised the change, the configuration is rebuilt from every view tab in
			// tab order.
			designerViewModel.UpdateConfiguration(ViewsTabControl.Items.OfType<DesignerViewTabItem>(), populateHistory);
		}

		private void UndoButtonClick(object sender, RoutedEventArgs e)
		{
			designerViewModel.Undo();
		}

		private void RedoButtonClick(object sender, RoutedEventArgs e)
		{
			designerViewModel.Redo();
		}

		private void OnWindowNameChanged(object sender, KeyEventArgs e)
		{
			designerViewModel.WindowName = ((AutoCompleteTextBox)sender).Text;
			OnItemChanged(null);
			e.Handled = true;
		}

		private void OnWindowHeightChanged(object sender, KeyEventArgs e)
		{
			designerViewModel.WindowHeight = ((AutoCompleteTextBox)sender).Text;
			// A history entry is added only while the box has focus. A change made while it is
			// unfocused updates the configuration without one.
			OnItemChanged(null, ((AutoCompleteTextBox) sender).IsFocused);
			e.Handled = true;
		}

		private void OnWindowWidthChanged(object sender, KeyEventArgs e)
		{
			designerViewModel.WindowWidth = ((AutoCompleteTextBox)sender).Text;
			OnItemChanged(null, ((AutoCompleteTextBox) sender).IsFocused);
			e.Handled = true;
		}

		private void OnClearTabItems()
		{
			// The loop walks backwards so RemoveAt does not shift indices it has not visited yet.
			// The fixed tabs are kept.
			for (var i = ViewsTabControl.Items.Count - 1; i >= 0; i--)
			{
				if (!SpecialTabs.Contains(ViewsTabControl.Items[i]))
				{
					ViewsTabControl.Items.RemoveAt(i);
				}
			}
		}

		private void OnSelectedControlChanged(DocumentParameterElement control, DesignerViewTabItem view)
		{
			designerViewModel.SelectedControl = control;
		}

		/// <summary>
		/// Create the based Views or an empty TabItem for adding more views
		/// </summary>
		private DesignerViewTabItem OnAddTab(ViewComponents.View view = null)
		{
			// Only the first view tab added to an empty designer is marked Main.
			var newTabItem = new DesignerViewTabItem
			{
				IsSelected = true,
				Content = Resources["DesignerViewer"],
				Main = (ViewsTabControl.Items.Count - SpecialTabs.Count == 0)
			};

			newTabItem.OnViewDelete += OnDeleteView;
			newTabItem.OnViewGotFocus += OnSwitchView;
			newTabItem.ItemChanged += OnItemChanged;
			newTabItem.SelectedControlChanged += OnSelectedControlChanged;
			newTabItem.SelectedRowChanged += OnSelectedControlChanged;

			if (view != null)
			{
				newTabItem.InitializeView(view, (int) view.Columns);
			}

			// Inserting at Count minus the fixed tabs keeps Settings and Add View last. E.g. [A,
			// Settings, Add] inserts at index 1.
			ViewsTabControl.Items.Insert(ViewsTabControl.Items.Count - SpecialTabs.Count, newTabItem);
			newTabItem.Focus();
			return newTabItem;
		}

		private void SettingsTabOnGotFocus(object sender, RoutedEventArgs e)
		{
			designerViewModel.SwitchToolboxElements(ParameterType.CustomDataNode);
		}

		private void ConfigCustomDataNodesWrapperOnDrop(object sender, DragEventArgs e)
		{
			// Reads the string payload, such as the type name that the toolbox drag carries.
			var customDataNodeValue = (string)(e.Data as DataObject)?.GetData(typeof(string));

			if (customDataNodeValue != null)
			{
				designerViewModel.AddCustomDataNode(customDataNodeValue);
				OnItemChanged(null);
			}
		}

		private void ConfigCustomDataNodesListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var customDataNode = (DesignerCustomDataNode) ConfigCustomDataNodesList.SelectedItem;
			if (customDataNode != null)
			{
				designerViewModel.SelectedControl = (DesignerCustomDataNode) ConfigCustomDataNodesList.SelectedItem;
			}
		}

		private void ViewCustomDataNodesListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var customDataNode = (DesignerCustomDataNode) ViewCustomDataNodesList.SelectedItem;
			if (customDataNode != null)
			{
				designerViewModel.SelectedControl = (DesignerCustomDataNode) ViewCustomDataNodesList.SelectedItem;
			}
		}

		private void ShowGridLinesChanged(object sender, RoutedEventArgs e)
		{
			// An unchecked or indeterminate box, or a sender that is not a CheckBox, turns the
			// grid lines off.
			designerViewModel.EnableGridLines(sender is CheckBox cb && cb.IsChecked == true);
		}

		private void SaveButtonClick(object sender, RoutedEventArgs e)
		{
			OnItemChanged(null);
			// isClosing is set before Close so Window_Closing skips the unsaved-changes prompt.
			isClosing = true;
			DialogResult = true;
			Close();
		}

		private void OnClosed(object sender, EventArgs e)
		{
			OnItemChanged(null);
		}

		private void WindowOnKeyDown(object sender, KeyEventArgs e)
		{
			// Only Control alone matches, so Ctrl+Shift+Z does nothing here.
			if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Z)
			{
				designerViewModel.Undo();
			}

			if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Y)
			{
				designerViewModel.Redo();
			}

			if (e.Key == Key.Delete)
			{
				// Delete acts only when there is a selection.
				if (designerViewModel.SelectedControl != null)
				{
					designerViewModel.DeleteSelectedElement();
					OnItemChanged(null);
				}
			}

			if (e.Key == Key.Escape)
			{
				// Escape goes through Window_Closing, so unsaved changes still prompt.
				Close();
			}
		}

		private void ScriptEditorOnTextChanged(object sender, EventArgs e)
		{
			// If an editor raises TextChanged during InitializeComponent, designerViewModel is not
			// yet assigned.
			if (designerViewModel != null)
			{
				designerViewModel.Script = ScriptEditor.Text;
				OnItemChanged(null);
			}
		}

		private void DataSourcesEditorOnTextChanged(object sender, EventArgs e)
		{
			if (designerViewModel != null)
			{
				designerViewModel.DataSources = DataSourcesEditor.Text;
				OnItemChanged(null);
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Prompts only when no close is already under way and the XML differs from the loaded
			// text.
			if (!isClosing && originalConfig != GetXmlConfiguration())
			{
				var title = ServerResources.Designer_Save_Title;
				var message = ServerResources.Designer_Save_Text;
				var save = ServerResources.DesignerButtonSave;
				var discard = ServerResources.DesignerButtonDiscard;
				var cancel = ServerResources.DesignerButtonCancel;

				GenericMessageBox.ShowDialog<bool?>(this, title, message)
					.WithButton(save, true, false, false, FontAwesomeIcon.FloppyOutline)
					.WithButton(discard, false, false, false, FontAwesomeIcon.Trash)
					.WithButton(cancel, null)
					.Show(result =>
					{
						// Save gives true and Discard gives false. Both set DialogResult, which
						// closes a window shown with ShowDialog. Cancel gives null and leaves the
						// window open.
						if (result.HasValue)
						{
							isClosing = true;
							DialogResult = result;
						}
					});

				// This close is always cancelled. Any real close comes from the prompt callback.
				e.Cancel = true;
			}
		}
	}
}
