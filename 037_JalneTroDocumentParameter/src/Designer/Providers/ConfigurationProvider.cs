/*
 * Keeps an in-memory undo/redo history of designer configurations and converts between
 * configurations, XML text and the live designer tabs. The history is a static list of snapshots
 * with an index to the current one. PopulateHistory appends a snapshot, Undo and Redo only move
 * the index, and CurrentConfiguration reads the entry at that index. Recording is switched off by
 * DisableHistory and back on by EnableHistory or InitHistory. GenerateConfiguration either parses
 * XML after renaming node types, or assembles a configuration from the tab grids and data nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentParameter.Designer.Controls;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.DocumentParameter.Designer.Models;
using JalneTro.DocumentParameter.Designer.Views;
using JalneTro.DocumentParameter.ViewComponents;
using JalneTro.DocumentParameter.ViewComponents.Controls;
using JalneTro.Server.DocumentParameter.DataSourceComponents;
using JalneTro.Shared.Helper;
using JalneTro.DocumentParameter.Designer.Elements;

namespace JalneTro.DocumentParameter.Designer.Providers
{
    public static class ConfigurationProvider
    {
        private static readonly List<Configuration> ConfigurationHistory = new List<Configuration>();

        /// <summary>
        /// Index of the current snapshot; CurrentConfiguration returns null while it lies outside
        /// the list, e.g. before the first snapshot.
        /// </summary>
        private static int _historyIndex = 0;

        private static bool _populateHistory = true;

        /// <summary>
        /// Builds a new Regex on each access. Group 1 is the shortest span that starts with {[ and
        /// ends with ]}, and group 2 is the next character, which must not be a double quote.
        /// </summary>
        public static Regex GlobalElementPattern { get => new Regex(@"({\[.+?\]})([^""])"); }

        public static bool CanUndo { get => _historyIndex > 0; }

        public static bool CanRedo { get => _historyIndex < ConfigurationHistory.Count - 1; }

        public static Configuration CurrentConfiguration
        {
            get
            {
                if (ConfigurationHistory.Count <= _historyIndex)
                {
                    return null;
                }

                return ConfigurationHistory[_historyIndex];
            }
        }

        public static void PopulateHistory(Configuration configuration)
        {
            if (!_populateHistory)
            {
                return;
            }

            // Skips the snapshot when it serializes the same as the current one, so repeated calls
            // without changes add nothing, and when it fails the view and row check.
            if (CurrentConfiguration?.Equals(configuration) != true && IsConfigurationHistoryValid(configuration))
            {
                // Example: with snapshots A, B and C and the index at 1 after an undo, adding D
                // removes C, leaving A, B and D with the index at 2.
                if (_historyIndex + 1 < ConfigurationHistory.Count)
                {
                    ConfigurationHistory.RemoveRange(_historyIndex + 1, ConfigurationHistory.Count - _historyIndex - 1);
                }

                // A deep clone is stored, so later edits to the passed configuration do not change
                // the snapshot.
                ConfigurationHistory.Add(configuration.DeepClone());
                // Entries after the index are dropped first, so after an undo a new snapshot
                // replaces any redo states.
                _historyIndex = ConfigurationHistory.Count - 1;
            }
        }

        /// <summary>
        /// Valid only when there is at least one view and every view has at least one row; a null
        /// view fails the check.
        /// </summary>
        private static bool IsConfigurationHistoryValid(Configuration configuration)
        {
            var valid = true;

            return valid &
                configuration.AllViews.Any() &
                configuration.AllViews.All(v => v?.Rows?.Any() == true);
        }

        public static void InitHistory()
        {
            ConfigurationHistory.Clear();
            _populateHistory = true;
        }

        public static void ClearHistory()
        {
            // Removes every entry except the newest, walking backwards so that removals do not
            // shift unvisited indices. With three entries it removes indices 1 and 0, leaving the
            // newest at index 0.
            for (int i = ConfigurationHistory.Count - 2; i >= 0; i--)
            {
                ConfigurationHistory.RemoveAt(i);
            }

            _historyIndex = 0;
        }

        public static void DisableHistory()
        {
            _populateHistory = false;
        }

        public static void EnableHistory()
        {
            _populateHistory = true;
        }

        public static void Undo()
        {
            // Only moves the index, clamped at 0; callers read the restored state through
            // CurrentConfiguration.
            _historyIndex--;

            if (_historyIndex < 0)
            {
                _historyIndex = 0;
            }
        }

        public static void Redo()
        {
            _historyIndex++;

            if (_historyIndex >= ConfigurationHistory.Count)
            {
                _historyIndex = ConfigurationHistory.Count - 1;
            }
        }

        public static Configuration GenerateConfiguration(string xml)
        {
            try
            {
                // Node type names are rewritten first, so that xsi:type values name the Designer
                // classes before deserializing.
                xml = PreProcessConfiguration(xml);

                var test = XmlHelper.DeserializeNotStrict<Configuration>(xml);

                return test;
            }
            catch (System.InvalidOperationException ex)
            {
                // Uses the inner exception's message when there is one, otherwise the outer
                // message.
                throw new DocumentParameterDesignerException(ex.InnerException?.Message ?? ex.Message, ex);
            }
            catch (System.Exception)
            {
                throw new DocumentParameterDesignerException();
            }
        }

        private static string PreProcessConfiguration(string xml)
        {
            // Captures an opening CustomDataNode tag up to its xsi:type value, so
            // xsi:type="TextNode" becomes xsi:type="DesignerTextNode". TypeName is greedy and runs
            // to the last double quote on the same line.
            var regex = new Regex(@"(?'Start'<CustomDataNode(\s(.*?))xsi:type=\"")(?'TypeName'.*)(?'End'\"")");
            xml = regex.Replace(xml, "${Start}Designer${TypeName}${End}");

            return xml;
        }

        public static string PostProcessConfiguration(string xml)
        {
            return xml;
        }

        public static Configuration GenerateConfiguration(
            IEnumerable<DesignerViewTabItem> items,
            IEnumerable<DesignerCustomDataNode> configCustomDataNodes,
            ObservableCollection<DesignerCustomDataNode> viewCustomDataNodes,
            string windowName,
            string windowWidth,
            string windowHeight,
            string script,
            string dataSourcesContent
            )
        {
            // A missing or unreadable data source definition is swallowed, which leaves
            // DataSources null.
            DatasourceConfig dataSources = null;
            try
            {
                dataSources = XmlHelper.DeserializeNotStrict<DatasourceConfig>(dataSourcesContent ?? string.Empty);
            }
            catch (System.Exception)
            {
            }

            var customContentSection = new CustomContentSection
            {
                Name = windowName,
                WindowWidth = windowWidth,
                WindowHeight = windowHeight
            };

            // Views = { ... } without new sets properties on the container that the Configuration
            // constructor created.
            var locale = new Configuration
            {
                Views =
                {
                    IsDebug = CurrentConfiguration?.Views.IsDebug ?? false,
                    OnSubmit = CurrentConfiguration?.Views.OnSubmit ?? "",
                    Script = script
                },
                DataSources = dataSources,
                CustomContentSection = customContentSection
            };

            var ids = new List<string>();

            foreach (DesignerViewTabItem item in items)
            {
                var view = new ViewComponents.View
                {
                    Label = item.ViewModel.ViewName,
                    Id = item.ViewModel.ViewId,
                    Columns = (ViewComponents.View.ColumnsCount) System.Enum.Parse(typeof(ViewComponents.View.ColumnsCount), item.DesignerGrid.ColumnDefinitions.Count.ToString()),
                    Rows = new List<Row>(),
                    Buttons = new List<Button>()
                };

                item.ViewModel.CalculateOffsets();

                // When the grid and the view model disagree on the row count, the whole tab is
                // skipped and no view is added for it.
                if (item.DesignerGrid.RowDefinitions.Count == item.ViewModel.Rows.Count)
                {
                    for (int y = 0; y < item.DesignerGrid.RowDefinitions.Count; y++)
                    {
                        // The view model's own Row objects are reused and their controls rebuilt,
                        // so the view model sees the new control lists as well.
                        var currentRow = item.ViewModel.Rows[y];
                        currentRow.Controls.Clear();

                        for (int x = 0; x < item.DesignerGrid.ColumnDefinitions.Count; x++)
                        {
                            // Looks up the element at cell (y, x); only the first match is taken,
                            // and empty cells are skipped.
                            DesignElement designElement = item.DesignerGrid.Children.OfType<DesignElement>()
                                .FirstOrDefault(c => System.Windows.Controls.Grid.GetRow(c) == y && System.Windows.Controls.Grid.GetColumn(c) == x);

                            if (designElement != null && !designElement.IsEmpty)
                            {
                                BaseControl control = designElement.Control;

                                //check if control is linked with custom data node in config
                                if (control.IncludeCustomDataNode && !string.IsNullOrEmpty(control.Id) &&
                                    !viewCustomDataNodes.Any(c => Equals(c.Id, control.Id)))
                                {
                                    // A control that includes a data node but has none with its id
                                    // gets a new one, which is added to the caller's collection.
                                    DesignerCustomDataNode baseCustomDataNode = ControlFactory.Create(control, true);
                                    viewCustomDataNodes.Add(baseCustomDataNode);
                                }

                                // Ids are collected for every placed control, and they later
                                // decide which view nodes are kept.
                                ids.Add(control.Id);
                                currentRow.Controls.Add(control);
                            }
                        }

                        view.Rows.Add(currentRow);
                    }

                    foreach (DesignElement button in item.ButtonsPanel.Children.OfType<DesignElement>())
                    {
                        view.Buttons.Add((Button) button.Control);
                    }

                    locale.Views.Views.Add(view);
                }
            }

            // Config nodes are added first and unfiltered, so they come before the view nodes in
            // DataNodes.
            foreach (DesignerCustomDataNode designerCustomDataNode in configCustomDataNodes)
            {
                customContentSection.DataNodes.Add(designerCustomDataNode);
            }

            // only custom data nodes that are referenced from any control are copied to the config
            for (int i = viewCustomDataNodes.Count - 1; i >= 0; i--)
            {
                // Walking backwards keeps the remaining indices valid; the removals also change
                // the caller's collection.
                if (!ids.Contains(viewCustomDataNodes[i].Id))
                {
                    viewCustomDataNodes.RemoveAt(i);
                }
            }

            foreach (DesignerCustomDataNode viewCustomDataNode in viewCustomDataNodes)
            {
                customContentSection.DataNodes.Add(viewCustomDataNode);
            }

            return locale;
        }
    }
}
