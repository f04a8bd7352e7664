/*
 * Keeps a designer view in step with a WPF Grid of DesignElement cells and a StackPanel of
 * buttons, tracking one selected element and a Rows list kept parallel to the grid's row
 * definitions. Edits go through Add, Move, Remove and the row methods, which rewrite each child's
 * Grid row and add placeholder cells so each grid row index matches its Rows entry. Content
 * changes, and property changes on added controls and rows, raise ItemChanged with true. Selection
 * changes raise SelectedControlChanged with the selected control as sender.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using JalneTro.DocumentParameter.Designer.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.DocumentParameter.Designer.Providers;
using JalneTro.DocumentParameter.ViewComponents;
using JalneTro.DocumentParameter.ViewComponents.Controls;
using Button = JalneTro.DocumentParameter.ViewComponents.Controls.Button;

namespace JalneTro.DocumentParameter.Designer.ViewModels
{
	public class DesignerViewItemViewModel : INotifyPropertyChanged
	{
		public event ViewItemChangeHandler ItemChanged;
		public event SelectedControlChangeHandler SelectedControlChanged;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Passing itemChanged as false raises only PropertyChanged. Selection and settings updates
		/// use this for their own property name.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "", bool itemChanged = true)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			if (itemChanged)
				ItemChanged?.Invoke(null, true);
		}

		private DesignElement selectedElement;
		public DesignElement SelectedElement
		{
			get => selectedElement;
			private set
			{
				if (Equals(value, selectedElement))
					return;

				selectedElement = value;
				// SelectedElement is announced without ItemChanged, but the IsElementSelected
				// notice uses the default, so every selection change still raises ItemChanged
				// once.
				NotifyPropertyChanged(nameof(SelectedElement), false);
				NotifyPropertyChanged(nameof(IsElementSelected));
				SelectedControlChanged?.Invoke(SelectedElement?.Control, null);
			}
		}

		public bool IsElementSelected => SelectedElement != null;

		private string viewName = "View";
		public string ViewName
		{
			get => viewName;
			set
			{
				if (value == viewName)
					return;

				viewName = value;
				NotifyPropertyChanged();
			}
		}

		private string viewId;
		public string ViewId
		{
			// Falls back to ViewName while no id is stored. The setter ignores null or empty
			// values, so only SetMain, which writes the field directly, can clear it.
			get => string.IsNullOrEmpty(viewId) ? ViewName : viewId;
			private set
			{
				if (!string.IsNullOrEmpty(value))
					viewId = value;
			}
		}

		public bool ShowGridLines => SettingsProvider.Instance.ShowGridLines;

		public readonly List<Row> Rows = new List<Row>();
		private readonly Grid designerGrid;
		private readonly StackPanel buttonsPanel;

		public DesignerViewItemViewModel(Grid designerGrid, StackPanel buttonsPanel, bool main = false)
		{
			// Settings changes are re-raised under the same property name, so bindings such as
			// ShowGridLines refresh without marking the view as changed.
			SettingsProvider.Instance.PropertyChanged += (sender, args) => NotifyPropertyChanged(args.PropertyName, false);
			SetMain(main);

			this.designerGrid = designerGrid;
			this.buttonsPanel = buttonsPanel;

			// Each existing row definition gets one placeholder cell per column and one Row,
			// keeping Rows aligned with the grid.
			for (var i = 0; i < designerGrid.RowDefinitions.Count; i++) 
			{
				AddPlaceholderControlRow(i);
				var row = new Row();
				row.ParameterPropertyChanged += (element, name, value) => ItemChanged?.Invoke(null, true);
				Rows.Add(row);
			}
		}

		public DesignElement Get(int row, int column)
		{
			// Returns the first DesignElement placed at that cell, including empty placeholders,
			// or null.
			return designerGrid.Children.OfType<DesignElement>().FirstOrDefault(e => Grid.GetRow(e) == row && Grid.GetColumn(e) == column);
		}

		public void Add(string elementType, DesignElement designElement, bool select = true) 
		{
			var type = System.Type.GetType(elementType ?? "");
			// A type name that does not resolve, or that does not produce a BaseControl, leaves
			// the view unchanged.
			if (type == null) return;

			if (System.Activator.CreateInstance(type) is BaseControl control)
			{
				control.Id = ParameterIdentityProvider.CreateId(type);
				Add(control, designElement, select);
			}
		}

		public void Add(BaseControl control, DesignElement designElement, bool select = true)
		{
			if (control == null)
				return;

			designElement.SetControl(control, true);
			control.ParameterPropertyChanged += (element, name, value) => ItemChanged?.Invoke(null, true);

			if (select)
				Select(designElement);
			else
				Unselect(designElement);
		}

		public DesignElement AddButton(int index = 0) => AddButton(new Button { Label = "Button" }, index);
		public DesignElement AddButton(Button button, int index = 0)
		{
			var designElement = new DesignElement(button);
			// The index must lie between zero and the current number of buttons.
			buttonsPanel.Children.Insert(index, designElement);
			return designElement;
		}

		public void Remove() => Remove(SelectedElement);
		private void Remove(DesignElement element)
		{
			if (element == null)
				return;

			// The cell stays in the grid, emptied and accepting drops again.
			element.Clear();
			element.EnableDrop();
			Unselect(element);
		}

		public void RemoveButton() => RemoveButton(SelectedElement);
		private void RemoveButton(DesignElement element)
		{
			if (element == null)
				return;

			element.Clear();
			element.EnableDrop();
			Unselect(element);
			buttonsPanel.Children.Remove(element);
		}

		public void Move(DesignElement destination) => Move(SelectedElement, destination);
		private void Move(DesignElement element, DesignElement destination)
		{
			// The selected element's control is copied to the destination before Remove clears the
			// selection, then the destination is selected.
			destination.SetControl(element.Control, true);
			Remove();
			Select(destination);
		}

		public DesignElement MoveButton(int index)
		{
			// The new element wraps the same Button and is inserted before the old one is removed
			// by reference. The selected control must be a Button for the cast.
			var designElement = AddButton((Button)SelectedElement.Control, index);
			RemoveButton();
			Select(designElement);
			return designElement;
		}

		public void Select(DesignElement element)
		{
			Unselect();
			SelectedElement = element;
			// Element must not be null.
			SelectedElement.Select();
		}

		public void Unselect() => Unselect(SelectedElement);
		private void Unselect(DesignElement element)
		{
			element?.Unselect();
			if (Equals(element, SelectedElement))
				SelectedElement = null;
		}

		public void AddRow(int rowIndex, Row row = null) 
		{
			if (row == null)
				row = new Row();

			row.ParameterPropertyChanged += (element, name, value) => ItemChanged?.Invoke(null, true);
			Rows.Insert(rowIndex, row);
			// The new definition is appended, cells at rowIndex and below are shifted down, and
			// placeholders fill the freed row. For example, with three rows, AddRow(1) moves cells
			// in rows 1 and 2 to rows 2 and 3. Inserting at the end skips the shift.
			designerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto), MinHeight = 38 });
			ArrangeElementsUp(rowIndex);
			AddPlaceholderControlRow(rowIndex);
		}

		public void AddPlaceholderControlRow(int row)
		{
			for (var i = 0; i < designerGrid.ColumnDefinitions.Count; i++)
				designerGrid.Children.Add(new DesignElement(i, row));
		}

		public void RemoveRow(int rowIndex, bool force = false)
		{
			// Iterates backwards because children are removed during the loop.
			for (var i = designerGrid.Children.Count-1; i >= 0; i--) 
			{
				var child = designerGrid.Children[i];
				if (Grid.GetRow(child) != rowIndex)
					continue;

				if (child is DesignElement element) 
				{
					Remove(element);
					designerGrid.Children.Remove(child);
				}
			}

			if (rowIndex < Rows.Count)
				Rows.RemoveAt(rowIndex);

			// Unless forced, the last remaining definition is kept and refilled with placeholders
			// and a new Row, so the designer keeps at least one row.
			if (designerGrid.RowDefinitions.Count <= 1 && !force) 
			{
				AddPlaceholderControlRow(rowIndex);
				var row = new Row();
				row.ParameterPropertyChanged += (element, name, value) => ItemChanged?.Invoke(null, true);
				Rows.Add(row);
			} 
			else if (designerGrid.RowDefinitions.Count > rowIndex) 
			{
				designerGrid.RowDefinitions.RemoveAt(rowIndex);
				// Cells below the removed row move up. Removing row 1 of 3 moves row 2 cells to
				// row 1.
				ArrangeElementsDown(rowIndex+1);
			}
		}

		public void Clear()
		{
			for (var i = designerGrid.RowDefinitions.Count - 1; i >= 0; i--) 
			{
				// Forcing removal lets even the last row definition go.
				RemoveRow(i, true);
			}
			buttonsPanel.Children.Clear();
		}

		public void SetMain(bool main)
		{
			viewId = main ? "main" : null;
			ItemChanged?.Invoke(null, false);
		}

		public void CalculateOffsets() {
			for (var i = 0; i < designerGrid.RowDefinitions.Count; i++)
				CalculateOffsets(i);
		}
		/// <summary>
		/// Each non-empty cell receives the count of empty cells since the previous filled cell.
		/// For example, columns empty, empty, A, empty, B give A an offset of 2 and B an offset of
		/// 1. Trailing empty cells are not recorded.
		/// </summary>
		private void CalculateOffsets(int row)
		{
			var currentOffset = 0;
			for (var i = 0; i < designerGrid.ColumnDefinitions.Count; i++)
			{
				var element = Get(row, i);
				if (element != null && !element.IsEmpty)
				{
					element.Control.ColumnOffset = currentOffset;

					currentOffset = 0;
				}
				else
				{
					currentOffset++;
				}
			}
		}

		private void ArrangeElementsUp(int row)
		{
			Unselect();
			if (row == designerGrid.RowDefinitions.Count - 1)
				return;

			foreach (UIElement child in designerGrid.Children) 
			{
				var childRow = Grid.GetRow(child);
				if (childRow >= row)
					Grid.SetRow(child, childRow + 1);
			}
		}

		private void ArrangeElementsDown(int row)
		{
			Unselect();
			if (row == 0) 
				return;
			
			foreach (UIElement child in designerGrid.Children) 
			{
				var childRow = Grid.GetRow(child);
				if (childRow >= row)
					Grid.SetRow(child, childRow - 1);
			}
		}
	}
}
