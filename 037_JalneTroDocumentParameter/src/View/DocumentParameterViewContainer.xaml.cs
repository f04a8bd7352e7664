/*
 * Builds a WPF dialog from a ViewContainer description. Init sizes the window, starts a Jint
 * JavaScript engine with the container's script, draws every view as a hidden DockPanel holding an
 * input grid and a button bar, and seeds the value bag from data nodes and controls. It then shows
 * the "main" view and runs a forced binding pass. Each control change goes through a shared
 * callback into InvokeBinding, which updates the bag and data nodes, re-evaluates affected
 * bindings and applies their results to dependent rows and controls. Bindings, ViewFocusControl
 * and the engine are shared state, and Init must set them up before any callback fires.
 */
namespace JalneTro.DocumentParameter.View
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Jint;
    using Jint.Native;
    using Jint.Runtime;
    using JalneTro.Core.Settings;
    using JalneTro.DocumentParameter.Controls;
    using JalneTro.DocumentParameter.ViewComponents;
    using JalneTro.DocumentParameter.ViewComponents.Controls;
    using JalneTro.Shared.Document;

    /// <summary>
    /// Interaction logic for DocumentParameterViewContainer.xaml
    /// </summary>
    public partial class DocumentParameterViewContainer
    {
        /// <summary>
        /// Fallback used by Init when ViewContainer.WindowWidth is 0, meaning unset.
        /// </summary>
        private const int DefaultWindowWidth = 720;

        /// <summary>
        /// Id of the view Init shows first and OnContentRendered focuses; view ids are compared
        /// lower-cased, so this key must stay lower case.
        /// </summary>
        private const string MainViewKey = "main";

        /// <summary>
        /// Created in Init with the document language id and handed to every BindingContainer, so
        /// Init has to run before TryRegisterBinding is reached through DrawView.
        /// </summary>
        private BindingEvaluator _bindingEvaluator;

        /// <summary>
        /// Assigned by Init only when ViewContainer.Script is not null, with the container exposed
        /// to scripts as the global OO; otherwise it stays null.
        /// </summary>
        public Engine JavascriptEngine;

        /// <summary>
        /// ViewFocusControl is created here, before any view is drawn, because DrawView writes into
        /// it; focus itself is applied later in OnContentRendered.
        /// </summary>
        public DocumentParameterViewContainer()
        {
            this.InitializeComponent();
            this.Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
            this.Loaded += this.OnLoaded;
            ContentRendered += OnContentRendered;
            ViewFocusControl = new Dictionary<string, UIElement>();
        }

        // Set focus of main view if it has an focusable element
        private void OnContentRendered(object sender, EventArgs e)
        {
            // The main view has an entry only if DrawView found a focusable direct child in its
            // input grid; the stored value may still be null, hence the null-conditional call.
            if (ViewFocusControl.ContainsKey(MainViewKey))
            {
                ViewFocusControl[MainViewKey]?.Focus();
            }
        }

        /// <summary>
        /// Enables or disables every button whose Type is "submit" in any letter case: disabled
        /// while any bag item is invalid, except in debug mode, where submit buttons stay enabled.
        /// </summary>
        private void CheckValidityForSubmitButtons()
        {
            if (this.ViewContainer.WpfElements == null)
            {
                return;
            }

            var buttons = this.ViewContainer.WpfElements.Values
                .Where(x => x.BaseControl is JalneTro.DocumentParameter.ViewComponents.Controls.Button)
                .Where(x => ((JalneTro.DocumentParameter.ViewComponents.Controls.Button)x.BaseControl).Type?.ToLowerInvariant() ==
                            "submit")
                .ToList();
            if (buttons.Any())
            {
                if (this.ViewContainer.Bag.Values.Any(x => x.IsValid == false) && this.ViewContainer.IsDebug == false)
                {
                    // For submit buttons the UiControl is the WPF Button created in
                    // DrawViewButtons, so this cast matches what was registered.
                    buttons.ForEach(x => ((System.Windows.Controls.Button)x.UiControl).IsEnabled = false);
                }
                else
                {
                    buttons.ForEach(x => ((System.Windows.Controls.Button)x.UiControl).IsEnabled = true);
                }
            }
        }

        /// <summary>
        /// Central update path after a value change: stores the value in the bag, copies bag values
        /// into their custom data nodes, re-evaluates bindings, refreshes submit buttons, writes
        /// the value into controls registered under the key, and in debug mode dumps nodes and bag
        /// as text. A null key, used after scripts run and at the end of Init, skips the per-key
        /// injection and makes CheckWpfElements evaluate all bound elements; force re-applies
        /// bindings that already hold a result.
        /// </summary>
        public void InvokeBinding(string key, string value, bool isValid, bool force = false)
        {
            this.ViewContainer.AddOrUpdateBag(key, value, isValid);
            // Every bag entry whose lower-cased key names a custom data node is copied into that
            // node, not only the entry for the changed key.
            foreach (var values in this.ViewContainer.Bag.Where(k => this.ViewContainer.CustomDataNodes.ContainsKey(k.Key.ToLowerInvariant()))
                .Select(
                    k => new
                    {
                        BagItem = k.Value,
                        CustomDataNode = this.ViewContainer.CustomDataNodes[k.Key.ToLowerInvariant()]
                    }))
            {
                values.CustomDataNode.SetValue(values.BagItem.Value);
            }

            // With a key, only bindings whose expression text contains that key are re-evaluated;
            // with a null key every bound element is visited.
            this.CheckWpfElements(key, force);
            this.CheckValidityForSubmitButtons();

            // WpfElements returns a collection per key, so every control registered under the same
            // lower-cased id receives the new value and they stay in sync.
            if ((key != null) && this.ViewContainer.WpfElements.TryGet(key.ToLowerInvariant(), out var wpfItems))
            {
                foreach (var wpfItem in wpfItems)
                {
                    if (wpfItem.UiControl is UIElement uiElement)
                    {
                        uiElement.InjectValueInto(value, wpfItem.BaseControl);
                    }
                }
            }

            if (this.ViewContainer.IsDebug)
            {
                // Output reads like a query string with a trailing ampersand; for example, nodes a
                // and b holding 1 and 2 give "a=1&b=2&".
                var stringBuilder = new StringBuilder();

                this.DebugCustomDataNodes.Text = string.Empty;
                foreach (var node in this.ViewContainer.CustomDataNodes.Values)
                {
                    stringBuilder.Append(node.Id + "=" + node.GetValue() + "&");
                }

                this.DebugCustomDataNodes.Text = stringBuilder.ToString();

                stringBuilder = new StringBuilder();
                foreach (var bagItem in this.ViewContainer.Bag.Values)
                {
                    // Each bag entry also shows its validity, for example "name=x[Valid=False]&",
                    // since a bool prints as True or False.
                    stringBuilder.Append(
                        bagItem.Key + "=" + bagItem.Value + "[Valid=" + bagItem.IsValid + "]&");
                }

                this.DebugBag.Text = stringBuilder.ToString();
            }
        }

        public ViewContainer ViewContainer { get; set; }

        /// <summary>
        /// Wraps one view in a hidden DockPanel whose DataContext is the view; NavigateToView later
        /// recognises view panels by that DataContext and makes only the matching one visible. It
        /// also records the first focusable input of the view in ViewFocusControl.
        /// </summary>
        public void DrawView(ViewContainer container, Grid parent, View currentView)
        {
            var dockPanel = new DockPanel { DataContext = currentView, Visibility = Visibility.Hidden };

            var viewInputs = this.DrawViewInputs(container, currentView);
            var viewButtons = this.DrawViewButtons(parent, currentView);

            // This sets the buttons to the bottom of the panel.
            DockPanel.SetDock(viewButtons, Dock.Bottom);

            // Order matters here: LastChildFill lets the last added child fill, so the docked
            // button bar goes in first and the input grid, added second, takes the remaining
            // space.
            dockPanel.Children.Add(viewButtons);
            dockPanel.Children.Add(viewInputs);
            dockPanel.LastChildFill = true;

            // Focus First FocusableControl in Grid
            if ((currentView != null) && !string.IsNullOrWhiteSpace(currentView.Id))
            {
                // Only direct children of the input grid are scanned, and only the first focusable
                // Control is kept per view id; a later view with the same id cannot replace an
                // existing entry.
                foreach (var child in viewInputs.Children)
                {
                    // Make sure we get the first focusable control
                    if (child is Control element && element.Focusable && !this.ViewFocusControl.ContainsKey(currentView.Id.ToLowerInvariant()))
                    {
                        this.ViewFocusControl[currentView.Id.ToLowerInvariant()] = element;
                        break;
                    }
                }
            }

            parent.Children.Add(dockPanel);
        }

        /// <summary>
        /// Maps a lower-cased view id to the control that gets focus when that view is shown;
        /// filled by DrawView, read by OnContentRendered and NavigateToView.
        /// </summary>
        private Dictionary<string, UIElement> ViewFocusControl { get; set; }

        /// <summary>
        /// Records the navigation point and then rebuilds the breadcrumb bar from scratch: "//"
        /// before the first entry, "/" before each later one, each entry a borderless button
        /// labelled with its label or, if blank, its id, e.g. "// Main / Details". With a single
        /// view the bar stays empty, but the point is still recorded.
        /// </summary>
        private void DrawAndRefreshViewHistory(string id, string label)
        {
            this.ViewContainer.Navigation.AddNavigationPoint(id, label);

            this.NavigationHost.Children.Clear();
            if (this.ViewContainer.Views.Count == 1)
            {
                return;
            }

            var isFirst = true;

            foreach (var navigationPoint in this.ViewContainer.Navigation.NavigationPoints)
            {
                if (!isFirst)
                {
                    this.NavigationHost.Children.Add(
                        new System.Windows.Controls.TextBlock
                        {
                            Text = "/"
                        });
                }
                else
                {
                    this.NavigationHost.Children.Add(
                        new System.Windows.Controls.TextBlock
                        {
                            Text = "//"
                        });
                }

                var navigationLabel = navigationPoint.Value;

                if (string.IsNullOrWhiteSpace(navigationLabel))
                {
                    navigationLabel = navigationPoint.Key;
                }

                var navButton = new System.Windows.Controls.Button
                {
                    Content = navigationLabel,
                    Height = 18,
                    Margin = new Thickness(2, 0, 2, 0),
                    Padding = new Thickness(4, 1, 4, 1),
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    BorderThickness = new Thickness(0)
                };

                // foreach variables are fresh per iteration in C#, so each handler keeps its own
                // navigationPoint; the handler always navigates within ContentHost.
                navButton.Click += (sender, args) => { this.NavigateToView(this.ContentHost, navigationPoint.Key); };

                this.NavigationHost.Children.Add(navButton);

                isFirst = false;
            }
        }

        /// <summary>
        /// Maps a binding expression string to the container holding its evaluation result and
        /// every item depending on it; Init replaces it with a new empty dictionary.
        /// </summary>
        private IDictionary<string, BindingContainer> Bindings { get; set; }

        /// <summary>
        /// Builds the input grid of one view: an equal star-width column per configured column, an
        /// auto-height row per view row, and one cell per control placed left to right by its
        /// offset and span. Rows and controls are registered in WpfElements and, when bound, in
        /// Bindings; every control gets the shared change callback.
        /// </summary>
        private Grid DrawViewInputs(ViewContainer container, View currentView)
        {
            var grid = new Grid();

            if (container.IsDebug)
            {
                grid.ShowGridLines = true;
            }

            var columns = (int)currentView.Columns;

            // 0 is default.
            if (columns == 0)
            {
                columns = 4;
            }

            for (var i = 0; i < columns; i++)
            {
                grid.ColumnDefinitions.Add(
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
            }

            // Shared change callback for the controls of this view: reports the value through
            // InvokeBinding when the control has an id, then runs the control's on-change script
            // followed by a full binding pass. Without an engine the script part is skipped with a
            // trace error.
            Action<ObserveCallback> callback = c =>
                {
                    if (!string.IsNullOrWhiteSpace(c.Id))
                    {
                        this.InvokeBinding(c.Id, c.CurrentValue, c.IsValid);
                    }

                    if (!string.IsNullOrWhiteSpace(c.DefinedOnChangeFunction))
                    {
                        if (this.JavascriptEngine == null)
                        {
                            Trace.TraceError("JS-Engine not instantiated - maybe Script is not defined.");
                            return;
                        }

                        try
                        {
                            this.JavascriptEngine.Execute(c.DefinedOnChangeFunction).GetCompletionValue();
                            // A null key makes CheckWpfElements evaluate every bound element,
                            // because the script's effects are not tied to a single key.
                            this.InvokeBinding(null, null, true);
                        }
                        catch (JavaScriptException e)
                        {
                            Trace.TraceError("Couldn't init JS-Engine because of: " + e.Message + ".");
                        }
                    }
                };

            for (var rowIndex = 0; rowIndex < currentView.Rows.Count; rowIndex++)
            {
                var row = new RowDefinition
                {
                    Height = BuildRowHeight()
                };

                grid.RowDefinitions.Add(row);

                // The row itself becomes a WpfViewItem so that an IsVisible binding on the row can
                // zero its height and hide its cells in CheckWpfElementsBinding.
                var rowDefinitionWpfViewItem = new WpfViewItem(row, currentView.Rows[rowIndex].Bind);
                this.ViewContainer.WpfElements.Add(rowDefinitionWpfViewItem.BaseControl?.Id?.ToLowerInvariant(), rowDefinitionWpfViewItem);

                this.TryRegisterBinding(currentView.Rows[rowIndex], rowDefinitionWpfViewItem);

                // Next free column within this row; it restarts at 0 for every row.
                var offset = 0;

                foreach (var column in currentView.Rows[rowIndex].Controls)
                {
                    CustomDataNode node = null;

                    // Lookup order is custom data nodes first, then the view's own Data nodes; ids
                    // are matched lower-cased.
                    if (!string.IsNullOrWhiteSpace(column.Id))
                    {
                        try
                        {
                            container.CustomDataNodes.TryGetValue(column.Id.ToLowerInvariant(), out node);
                        }
                        catch (InvalidOperationException)
                        {
                            // The exception is traced as a duplicate id and rethrown, so drawing
                            // stops there.
                            Trace.TraceError("There are two or more CustomDataNodes configured with ID '{0}' - this will lead to incorrect bindings. Fix: Remove duplicate element from config.", column.Id.ToLowerInvariant());
                            throw;
                        }

                        // Overwrite from View Data
                        if ((node == null) && (container.Data != null))
                        {
                            try
                            {
                                container.Data.Nodes.TryGetValue(column.Id.ToLowerInvariant(), out node);
                            }
                            catch (InvalidOperationException)
                            {
                                Trace.TraceError("There are two or more View DataNodes configured with ID '{0}' - this will lead to incorrect bindings. Fix: Remove duplicate element from config.", column.Id.ToLowerInvariant());
                                throw;
                            }
                        }
                    }

                    // Uses the window Width, which Init sets before any view is drawn.
                    column.InitDesktopUIBasics(this.Resources, this.Width);

                    // A control may produce no UI element; it is then neither registered nor
                    // placed, and its offset and span are not counted.
                    var control = column.BuildDesktopUIElement(node, this.ViewContainer.CustomDataNodes.Values, callback);

                    WpfViewItem viewItem = null;
                    if (control != null)
                    {
                        viewItem = new WpfViewItem(column, control);
                    }

                    if (viewItem != null)
                    {
                        this.TryRegisterBinding(column, viewItem);

                        this.ViewContainer.WpfElements.Add(viewItem.BaseControl.Id?.ToLowerInvariant(), viewItem);
                        // Offset grows by the control's offset before placing and by its span
                        // after. Example: controls (offset 0, span 2) and (offset 1, span 1) land
                        // in column 0 spanning two, then column 3, with the offset ending at 4.
                        offset += column.ColumnOffset;

                        Grid.SetRow(control, rowIndex);
                        Grid.SetColumn(control, offset);
                        Grid.SetColumnSpan(control, column.ColumnSpan);

                        grid.Children.Add(control);

                        offset += column.ColumnSpan;
                    }
                }
            }

            return grid;
        }

        /// <summary>
        /// Builds the right-aligned button bar of one view. Each button is registered like other
        /// elements, so a binding can change, for example, its TargetView kept in Tag. Behaviour
        /// follows Type: blank navigates to the Tag view, "submit" runs OnSubmit, "cancel" closes
        /// with DialogResult false, and any other type gets no click handler.
        /// </summary>
        private StackPanel DrawViewButtons(Grid parent, View currentView)
        {
            var viewButtons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Height = 50,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            foreach (var button in currentView.Buttons)
            {
                // Set Default Button
                var buttonControl = new System.Windows.Controls.Button
                {
                    Height = 28,
                    MinWidth = 74,
                    Margin = new Thickness(8, 0, 12, 0),
                    Content = button.Label,
                    IsDefault = button.IsDefault,
                    Tag = button.TargetView
                };

                // Set Default Button Selected
                if (buttonControl.IsDefault)
                {
                    buttonControl.IsDefault = true;
                }

                var buttonControlWpfViewItem = new WpfViewItem(button, buttonControl);
                this.ViewContainer.WpfElements.Add(buttonControlWpfViewItem.BaseControl.Id?.ToLowerInvariant(), buttonControlWpfViewItem);
                this.TryRegisterBinding(button, buttonControlWpfViewItem);

                if (string.IsNullOrWhiteSpace(button.Type))
                {
                    buttonControl.Click += (sender, args) =>
                        {
                            // Tag is read at click time, so a TargetView binding that rewrote Tag
                            // after drawing decides where the button leads.
                            if (buttonControl.Tag != null)
                            {
                                this.NavigateToView(parent, buttonControl.Tag.ToString());
                            }
                            else
                            {
                                Trace.TraceWarning("DocumentParameter - View - Button click has no TargetView configured.");
                            }
                        };
                }
                else if (button.Type.ToLowerInvariant() == "submit")
                {
                    buttonControl.Click += (sender, args) =>
                        {
                            // Without both a script and an OnSubmit expression the dialog simply
                            // closes with true. Otherwise the completion value of OnSubmit
                            // decides: only a boolean true closes; false or a non-boolean shows
                            // the container's validation summary in the overlay.
                            if (!string.IsNullOrWhiteSpace(this.ViewContainer.Script)
                                && !string.IsNullOrWhiteSpace(this.ViewContainer.OnSubmit))
                            {
                                try
                                {
                                    var result = this.JavascriptEngine.Execute(this.ViewContainer.OnSubmit).GetCompletionValue();
                                    // The full binding pass runs before the result is checked, so
                                    // values changed by the submit script reach the UI whether the
                                    // dialog closes or the overlay opens.
                                    this.InvokeBinding(null, null, true);

                                    if (result.IsBoolean() && result.AsBoolean())
                                    {
                                        this.DialogResult = true;
                                    }
                                    else
                                    {
                                        this.OverlayValidationMessages.ItemsSource = this.ViewContainer.ValidationSummaryMessages;
                                        this.Overlay.Visibility = Visibility.Visible;
                                    }
                                }
                                catch (JavaScriptException e)
                                {
                                    Trace.TraceError("Couldn't init JS-Engine because of: " + e.Message + ".");
                                }
                            }
                            else
                            {
                                this.DialogResult = true;
                            }
                        };
                }
                else if (button.Type.ToLowerInvariant() == "cancel")
                {
                    buttonControl.Click += (sender, args) =>
                        {
                            this.DialogResult = false;
                        };
                }

                viewButtons.Children.Add(buttonControl);
            }

            return viewButtons;
        }

        /// <summary>
        /// Shows the panel whose view id matches targetView regardless of case and collapses every
        /// other view panel; children without a View DataContext are left alone. The match also
        /// records a navigation point, rebuilds the breadcrumb bar and scrolls to the top; if no
        /// view matches, every view panel ends up collapsed.
        /// </summary>
        private void NavigateToView(Grid contentHost, string targetView)
        {
            foreach (FrameworkElement child in contentHost.Children)
            {
                var childView = child.DataContext as View;

                if (childView != null)
                {
                    var view = childView;

                    // Finding Target View
                    if (view.Id.ToLowerInvariant() == targetView.ToLowerInvariant())
                    {
                        this.DrawAndRefreshViewHistory(view.Id.ToLowerInvariant(), view.Label);

                        child.Visibility = Visibility.Visible;
                        this.ContentScrollViewer.ScrollToTop();
                    }
                    else
                    {
                        child.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // Focus First FocusableControl in Grid
            if (this.ViewFocusControl.ContainsKey(targetView.ToLowerInvariant()))
            {
                this.ViewFocusControl[targetView.ToLowerInvariant()]?.Focus();
            }
        }

        /// <summary>
        /// Builds the whole dialog and expects ViewContainer to be set. The order matters:
        /// evaluator, Width and Bindings are set before drawing because TryRegisterBinding and
        /// control sizing use them; the bag is seeded after drawing; then the main view is shown, a
        /// forced binding pass applies all bindings, and cyclic dependencies are checked last.
        /// </summary>
        public void Init(int documentLanguageId)
        {
            this._bindingEvaluator = new BindingEvaluator(documentLanguageId);

            this.ContentHost.Children.Clear();

            if (this.ViewContainer.IsDebug)
            {
                // Debug mode gives the content row 66 and the debug row 30 of 100 star units;
                // otherwise the content row takes 96 and the debug row none.
                this.WindowHost.RowDefinitions[0].Height = new GridLength(4, GridUnitType.Star);
                this.WindowHost.RowDefinitions[1].Height = new GridLength(66, GridUnitType.Star);
                this.WindowHost.RowDefinitions[2].Height = new GridLength(30, GridUnitType.Star);
                this.DebugHost.Visibility = Visibility.Visible;
            }
            else
            {
                this.WindowHost.RowDefinitions[0].Height = new GridLength(4, GridUnitType.Star);
                this.WindowHost.RowDefinitions[1].Height = new GridLength(96, GridUnitType.Star);
                this.WindowHost.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
                this.DebugHost.Visibility = Visibility.Collapsed;
            }

            // A zero configured size means unset: width falls back to the default and the maximum
            // sizes to unbounded, while Height and minimum sizes are taken as given.
            this.Width = this.ViewContainer.WindowWidth != 0 ? this.ViewContainer.WindowWidth : DefaultWindowWidth;
            this.Height = this.ViewContainer.WindowHeight;
            this.MinWidth = this.ViewContainer.WindowMinWidth;
            this.MaxWidth = this.ViewContainer.WindowMaxWidth != 0 ? this.ViewContainer.WindowMaxWidth : double.PositiveInfinity;
            this.MinHeight = this.ViewContainer.WindowMinHeight;
            this.MaxHeight = this.ViewContainer.WindowMaxHeight != 0 ? this.ViewContainer.WindowMaxHeight : double.PositiveInfinity;

            this.Bindings = new Dictionary<string, BindingContainer>();

            // Provide JS-Engine
            if (this.ViewContainer.Script != null)
            {
                try
                {
                    // The engine is assigned before the script runs, so if the script throws,
                    // JavascriptEngine still holds an engine carrying whatever state the script
                    // reached.
                    this.JavascriptEngine = new Engine().SetValue(
                        "OO",
                        new JavascriptV1Api(this.ViewContainer));
                    this.JavascriptEngine.Execute(this.ViewContainer.Script);
                }
                catch (JavaScriptException e)
                {
                    Trace.TraceError("Couldn't init JS-Engine because of: " + e.Message + ".");
                }
            }

            // Add Views
            foreach (var view in this.ViewContainer.Views)
            {
                this.DrawView(
                    this.ViewContainer,
                    this.ContentHost,
                    view);
            }

            // Start Update of Bag
            foreach (var node in this.ViewContainer.CustomDataNodes.Values)
            {
                this.ViewContainer.AddOrUpdateBag(node.Id, node.GetValue(), node.IsValid());
            }

            if (this.ViewContainer.Data?.Nodes != null)
            {
                foreach (var node in this.ViewContainer.Data.Nodes.Values)
                {
                    this.ViewContainer.AddOrUpdateBag(node.Id, node.GetValue(), node.IsValid());
                }
            }

            // Look for Controls with Values that haven't been set during initialization.. as they don't get reported as soon as inited.
            // Report them to Server (Like: Choice with Initial Value, or file upload with [Value = false])
            foreach (var item in this.ViewContainer.WpfElements.Values.Where(x => x.BaseControl is BaseValueControl))
            {
                    if ((item.BaseControl is BaseValueControl baseControl) && baseControl.ShouldReportInitialValue())
                    {
                        if (!string.IsNullOrWhiteSpace(baseControl.Id))
                        {
                            this.ViewContainer.AddOrUpdateBag(baseControl.Id, baseControl.InitialValue, baseControl.IsValid);
                        }
                    }
            }

            // With force, a binding that already holds a result is applied again without
            // re-evaluating; bindings without a result are evaluated.
            this.NavigateToView(this.ContentHost, MainViewKey);
            this.InvokeBinding(null, null, true, true);

            this.ViewContainer.VerifyCyclicDependencies();
        }

        /// <summary>
        /// Groups items by binding expression: the first item with an expression creates its
        /// BindingContainer, and later ones only join DependingItems, so one evaluation updates all
        /// of them. A component with an empty Bind is not registered.
        /// </summary>
        private void TryRegisterBinding(IAmBindable baseComponent, WpfViewItem viewItem)
        {
            if (!string.IsNullOrEmpty(baseComponent.Bind))
            {
                if (!this.Bindings.ContainsKey(viewItem.Binding))
                {
                    this.Bindings.Add(
                        viewItem.Binding,
                        new BindingContainer(viewItem.Binding, this._bindingEvaluator));
                }

                // DependingItems contains references into ViewContainer.WpfElements (ControlsBased) and Rows
                this.Bindings[viewItem.Binding].DependingItems.Add(viewItem);
            }
        }

        /// <summary>
        /// Runs two passes. With a key, each binding whose expression text contains the key as a
        /// substring is evaluated against the bag and applied to its items when the result changed
        /// or is forced; key "name" also selects a binding that mentions "firstname". Then every
        /// element is visited: with a null key its binding is evaluated and applied, reaching a
        /// binding shared by several elements once per element, and with any key an invalid bag
        /// entry marks the element's ValidationTextBox invalid.
        /// </summary>
        private void CheckWpfElements(string key = null, bool force = false)
        {
            if (key != null && this.Bindings.Any())
            {
                // Beginn-Element must contain Key
                foreach (var binding in this.Bindings.Where(x => x.Key.Contains(key)).Select(x => x.Value))
                {
                    if ((force && (binding.EvalResult != null)) || binding.SetNewEvalResult(this.ViewContainer.Bag, this.ViewContainer.CurrentDocCulture))
                    {
                        foreach (var item in binding.DependingItems)
                        {
                            this.CheckWpfElementsBinding(binding.EvalResult, item);
                        }
                    }
                }
            }

            // key == null means Form Init - CheckWpfElements for all Controls with binding
            foreach (var item in this.ViewContainer.WpfElements.Values)
            {
                if ((this.ViewContainer.Bag != null) && key == null && !string.IsNullOrWhiteSpace(item.Binding) &&
                    this.Bindings.TryGetValue(item.Binding, out var foundBinding))
                {
                    if ((force && (foundBinding.EvalResult != null)) || foundBinding.SetNewEvalResult(this.ViewContainer.Bag, this.ViewContainer.CurrentDocCulture))
                    {
                        foreach (var depItem in foundBinding.DependingItems)
                        {
                            this.CheckWpfElementsBinding(foundBinding.EvalResult, depItem);
                        }
                    }
                }

                //Check bag validity for all controls - to show validation errors of custom data nodes
                if (item.BaseControl != null
                    && item.BaseControl.Id != null
                    && this.ViewContainer.Bag.TryGetValue(item.BaseControl.Id.ToLowerInvariant(), out var bi)
                    && bi != null
                    && !bi.IsValid)
                {
                    if (item.UiControl is ValidationTextBox vb && vb.IsValid)
                    {
                        vb.IsValid = false;
                        vb.ErrorMessage = bi.ValidationMessage;
                    }
                }
            }
        }

        /// <summary>
        /// Applies each evaluated binding to one item according to its property: IsVisible toggles
        /// Visible and Collapsed, IsEnabled sets IsEnabled, Value injects the evaluated value, and
        /// TargetView rewrites a button's Tag. For a row, only IsVisible applies, switching the row
        /// between auto and zero height and showing or hiding the cells in it.
        /// </summary>
        private void CheckWpfElementsBinding(IEnumerable<Binding> evalResults, WpfViewItem item)
        {
            // Visibility and Enabled - List of Elements
            foreach (var eResult in evalResults)
            {
                if (item.UiControl is UIElement uiElement)
                {
                    if (eResult.BindingProperty == Binding.KnownBindingProperty.IsVisible)
                    {
                        uiElement.Visibility = eResult.AsConditionFullExpressionDoesMatch() ? Visibility.Visible : Visibility.Collapsed;
                    }

                    if (eResult.BindingProperty == Binding.KnownBindingProperty.IsEnabled)
                    {
                        uiElement.IsEnabled = eResult.AsConditionFullExpressionDoesMatch();
                    }

                    // Only the first binding part's injected value is used.
                    var injectedValue = eResult.BindingParts.First().Expression.InjectedValue;

                    // Remove characters "Date(" and ")" for Displaying value in the GUI
                    if (!injectedValue.StartsWith("$('"))
                    {
                        injectedValue = injectedValue.Substring(1, injectedValue.Length - 2);
                    }

                    if (eResult.BindingProperty == Binding.KnownBindingProperty.Value)
                    {
                        var enteredValue = injectedValue;

                        if (uiElement is ValidationCheckBox)
                        {
                            // Checkboxes get the condition result instead, as "True" or "False".
                            enteredValue = eResult.AsConditionFullExpressionDoesMatch().ToString();
                        }

                        uiElement.InjectValueInto(
                            enteredValue,
                            item.BaseControl);
                    }

                    if (eResult.BindingProperty == Binding.KnownBindingProperty.TargetView)
                    {
                        if (uiElement is System.Windows.Controls.Button uiButton)
                        {
                            uiButton.Tag = injectedValue;
                        }
                    }
                }

                if (item.UiControl is RowDefinition rowDefinitionElement && eResult.BindingProperty == Binding.KnownBindingProperty.IsVisible)
                {
                    if (eResult.AsConditionFullExpressionDoesMatch())
                    {
                        rowDefinitionElement.Height = BuildRowHeight();
                        ToggleVisibilityInLogicalRowChildrenTo(rowDefinitionElement, Visibility.Visible);
                    }
                    else
                    {
                        rowDefinitionElement.Height = BuildRowHeight(0);
                        ToggleVisibilityInLogicalRowChildrenTo(rowDefinitionElement, Visibility.Collapsed);
                    }
                }
            }
        }

        /// <summary>
        /// A RowDefinition has no children of its own, so cells are found by their Grid.Row index
        /// in the parent grid; a row that is not in a Grid is ignored.
        /// </summary>
        private static void ToggleVisibilityInLogicalRowChildrenTo(RowDefinition rowDefinitionElement, Visibility visibility)
        {
            if (rowDefinitionElement.Parent != null)
            {
                if (rowDefinitionElement.Parent is Grid gridParent)
                {
                    var currentRowIndex = gridParent.RowDefinitions.IndexOf(rowDefinitionElement);

                    foreach (var gridChild in gridParent.Children.Cast<UIElement>().Where(e => Grid.GetRow(e) == currentRowIndex))
                    {
                        gridChild.Visibility = visibility;
                    }
                }
            }
        }

        /// <summary>
        /// Any non-zero size yields an Auto row sized by its content, since Auto sizing disregards
        /// the number; 0 yields a fixed zero-pixel row used to hide the row.
        /// </summary>
        private static GridLength BuildRowHeight(int size = 100)
        {
            return size == 0 ? new GridLength(size, GridUnitType.Pixel) : new GridLength(size, GridUnitType.Auto);
        }

        /// <summary>
        /// Setting Topmost on and back to its prior value, then calling Activate, brings the window
        /// to the front without leaving it permanently topmost.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var isTopMost = this.Topmost;
            this.Topmost = true;
            this.Topmost = isTopMost;
            this.Activate();
        }

        private void Overlay_Dismiss(object sender, RoutedEventArgs e)
        {
            // Closing the overlay also empties the container's validation messages, so the next
            // failed submit lists only its own.
            this.Overlay.Visibility = Visibility.Collapsed;
            this.OverlayValidationMessages.ItemsSource = null;
            this.ViewContainer.ValidationSummaryMessages.Clear();
        }

        private void WindowOnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the dialog the same way a cancel button does, with DialogResult false.
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
                this.Close();
            }
        }
    }
}
