using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.DocumentParameter.Designer.Models;
using JalneTro.DocumentParameter.Designer.Providers;
using JalneTro.DocumentParameter.Designer.Views;
using JalneTro.DocumentParameter.ViewComponents;
using JalneTro.DocumentParameter.ViewComponents.Controls;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Server.DocumentParameter.DataSourceComponents;
using Button = JalneTro.DocumentParameter.ViewComponents.Controls.Button;
using Image = JalneTro.DocumentParameter.ViewComponents.Controls.Image;
using Label = JalneTro.DocumentParameter.ViewComponents.Controls.Label;
using TextBox = JalneTro.DocumentParameter.ViewComponents.Controls.TextBox;

namespace JalneTro.DocumentParameter.Designer.ViewModels
{
    /// <summary>
    /// Viewmodel bound to the designer's view. Provides properties and functions needed to design, restore and export the configuration.
    /// </summary>
    public class DesignerViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string xmlSourceCode;
        private string windowName;
        private string windowHeight;
        private string windowWidth;
        private string script;
        private string dataSources;
        private DocumentParameterElement selectedControl;
        private Row selectedRow;

        /// <summary>
        /// Event propagated when a property value has been changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event propagated when the script text has been changed.
        /// </summary>
        public event ViewValueChangedHandler ScriptValueChanged;

        /// <summary>
        /// Event propagated when the DataSources value has been changed.
        /// </summary>
        public event ViewValueChangedHandler DataSourcesValueChanged;

        /// <summary>
        /// Notifies other classes when a specific property has been changed
        /// </summary>
        /// <param name="propertyName">Name of the property which has been changed</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Contains all elements which should be displayed in the designer's toolbox
        /// </summary>
        public ObservableCollection<DocumentParameterElement> ToolboxElements { get; private set; }

        /// <summary>
        /// gets the grid lines enabled or disabled state
        /// </summary>
        public bool ShowGridLines => Providers.SettingsProvider.Instance.ShowGridLines;

        /// <summary>
        /// Either or not the configuration history allows undo or not
        /// </summary>
        public bool CanUndo => Providers.ConfigurationProvider.CanUndo;

        /// <summary>
        /// Either or not the configuration history allows redo or not
        /// </summary>
        public bool CanRedo => Providers.ConfigurationProvider.CanRedo;

        /// <summary>
        /// Xml source code of the generated configuration
        /// </summary>
        public string XmlSourceCode
        {
            get => xmlSourceCode;
            set
            {
                // The stored value is the post-processed form of what was assigned, so the getter
                // can return different text than was set, and the change check compares new raw
                // input against that processed text.
                if (value != xmlSourceCode)
                {
                    xmlSourceCode = Providers.ConfigurationProvider.PostProcessConfiguration(value);
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Document parameter window title
        /// </summary>
        public string WindowName
        {
            get => windowName;
            set
            {
                if (Equals(value, windowName)) return;
                windowName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Document parameter window height
        /// </summary>
        public string WindowHeight
        {
            get => windowHeight;
            set
            {
                if (Equals(value, windowHeight)) return;
                windowHeight = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Document parameter window width
        /// </summary>
        public string WindowWidth
        {
            get => windowWidth;
            set
            {
                if (Equals(value, windowWidth)) return;
                windowWidth = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Js script for the document parameter
        /// </summary>
        public string Script
        {
            get => script;
            set
            {
                if (Equals(value, script)) return;
                script = value; 
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Datasources for the document parameter
        /// </summary>
        public string DataSources
        {
            get => dataSources;
            set
            {
                if (Equals(value, dataSources)) return;
                dataSources = value; 
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// All custom data nodes which are contained in the config part
        /// </summary>
        public ObservableCollection<DesignerCustomDataNode> ConfigCustomDataNodes { get; }

        /// <summary>
        /// All custom data nodes which contained in the view part
        /// </summary>
        public ObservableCollection<DesignerCustomDataNode> ViewCustomDataNodes { get; }

        /// <summary>
        /// Contains the currently selected control
        /// </summary>
        public DocumentParameterElement SelectedControl
        {
            get => selectedControl;
            set
            {
                if (Equals(value, selectedControl)) return;

                // The old selection is unselected before the new one is selected, so at most one
                // element shows as selected. The equality check above keeps re-assigning the same
                // element from toggling it off and on.
                selectedControl?.Unselect();
                selectedControl = value;
                selectedControl?.Select();

                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsControlSelected));
            }
        }

        /// <summary>
        /// Contains the currently selected row
        /// </summary>
        public Row SelectedRow
        {
            get => selectedRow;
            set
            {
                if (Equals(value, selectedRow)) return;
                selectedRow = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsControlSelected));
            }
        }

        /// <summary>
        /// either or not a control ist currently selected in either the config or view area
        /// </summary>
        public bool IsControlSelected => SelectedControl != null;


        /// <summary>
        /// Event is called when an error message should be displayed to the user.
        /// </summary>
        public event ShowErrorMessageHandler ShowErrorMessage;

        /// <summary>
        /// Event is called when a tab should be added for a view
        /// </summary>
        public event AddTabHandler AddTab;

        /// <summary>
        /// Event is called when the order of elements is changed
        /// true - when being applied directly to the UI
        /// false - when something was switched in memory
        /// </summary>
        public event ViewItemChangeHandler ItemChanged;

        /// <summary>
        /// Event is called when all Tabs should be removed
        /// </summary>
        public event ClearTabItemsHandler ClearTabItems;

        ObservableCollection<DocumentParameterElement> BaseControlToolboxElements { get; } = new ObservableCollection<DocumentParameterElement>
        {
            new TextBox(),
            new CheckBox(),
            new DatePicker(),
            new RadioButton(),
            new Image(),
            new ImagePicker(),
            new Label(),
            new TextBlock(),
            new Separator(),
            new Button(),
            new ComboBox()
        };

        ObservableCollection<DocumentParameterElement> CustomDataNodeToolboxElements { get; } = new ObservableCollection<DocumentParameterElement>
        {
            new DesignerTextNode(),
            new DesignerCheckBoxNode(),
            new DesignerDateTimeNode(),
            new DesignerComboBoxNode(),
            new DesignerLabelNode()
        };

        /// <summary>
        /// Constructor. Sets up all collections and initializes an empty view.
        /// </summary>
        public DesignerViewModel()
        {
            // Forwards every settings change under the same property name, so bindings to
            // ShowGridLines refresh when the setting is changed elsewhere. The handler is never
            // removed, so the settings singleton keeps this view model alive.
            Providers.SettingsProvider.Instance.PropertyChanged += (sender, args) =>
            {
                NotifyPropertyChanged(args.PropertyName);
            };
            WindowName = "Document Parameter";
            WindowHeight = "450";
            WindowWidth = "750";

            ConfigCustomDataNodes = new ObservableCollection<DesignerCustomDataNode>();
            ViewCustomDataNodes = new ObservableCollection<DesignerCustomDataNode>();
            SwitchToolboxElements(ParameterType.BaseControl);
        }

        /// <summary>
        /// Add a Custom datanode to the data nodes section of the config part
        /// </summary>
        /// <param name="elementType">the type of element which should be used to create a new custom data node</param>
        public void AddCustomDataNode(string elementType)
        {
            var type = Type.GetType(elementType ?? "");
            if (type == null)
            {
                return;
            }

            if (Activator.CreateInstance(type) is DesignerCustomDataNode node)
            {
                node.Id = ParameterIdentityProvider.CreateId(node.GetType());
                node.ParameterPropertyChanged += ConfigCustomDataNodeOnParameterPropertyChanged;
                node.RemoveElement += CustomDataNodeOnRemoveElement;
                SelectedControl = node;
                ConfigCustomDataNodes.Add(node);
                NotifyPropertyChanged(nameof(ConfigCustomDataNodes));
            }
        }

        /// <summary>
        /// Registered at all contained custom data nodes within the config part. Is called when a property of a custom data node has been changed.
        /// </summary>
        /// <param name="element">The element whose property has been changed</param>
        /// <param name="name">The name of the property whose value has been changed</param>
        /// <param name="value">The new value of the property</param>
        private void ConfigCustomDataNodeOnParameterPropertyChanged(DocumentParameterElement element, string name, object value)
        {
            NotifyPropertyChanged(nameof(ConfigCustomDataNodes));
            ItemChanged?.Invoke(null, true);
        }

        /// <summary>
        /// Registered at all contained custom data nodes within the view part. Is called when a property of a custom data node has been changed.
        /// </summary>
        /// <param name="element">The element whose property has been changed</param>
        /// <param name="name">The name of the property whose value has been changed</param>
        /// <param name="value">The new value of the property</param>
        private void ViewCustomDataNodeOnParameterPropertyChanged(DocumentParameterElement element, string name, object value)
        {
            NotifyPropertyChanged(nameof(ViewCustomDataNodes));
            ItemChanged?.Invoke(null, true);
        }

        /// <summary>
        /// Generates a configuration based on the given informations and write it into the XmlSourceCode property.
        /// The given flag indicates either the history has to be updated or not.
        /// </summary>
        /// <param name="views">All tabs which are displayed within the ui (each one represents one view item of the config)</param>
        /// <param name="populateHistory">Either or not the history has to be updated</param>
        public void UpdateConfiguration(IEnumerable<DesignerViewTabItem> views, bool populateHistory)
        {
            var configuration = ConfigurationProvider.GenerateConfiguration(views,
                ConfigCustomDataNodes,
                ViewCustomDataNodes,
                WindowName,
                WindowWidth,
                WindowHeight,
                Script,
                DataSources);

            //All custom data nodes which are applied to view entries needs to be considered
            foreach (var customDataNode in ViewCustomDataNodes)
            {
                // View nodes are tied to controls, so they are not deletable from the config part.
                // Removing each handler before adding it keeps exactly one subscription per node
                // however often this runs; removing a handler that was never added does nothing.
                customDataNode.Deletable = false;
                customDataNode.RemoveElement -= CustomDataNodeOnRemoveElement;
                customDataNode.RemoveElement += CustomDataNodeOnRemoveElement;
                customDataNode.ParameterPropertyChanged -= ViewCustomDataNodeOnParameterPropertyChanged;
                customDataNode.ParameterPropertyChanged += ViewCustomDataNodeOnParameterPropertyChanged;
            }

            // The XML text is refreshed even when history is skipped; only the history entry and
            // the undo/redo flags depend on the flag.
            XmlSourceCode = XmlHelper.Serialize(configuration);

            if (!populateHistory)
            {
                return;
            }
            ConfigurationProvider.PopulateHistory(configuration);

            //Update UI (enable/disable function and etc)
            Update();
        }

        /// <summary>
        /// Generates a configuration out of the given xml representation and adapt the UI to the configuration.
        /// Every elment within the configuration will be generated as its specific controls and components.
        /// </summary>
        /// <param name="xml">The xml configuration string</param>
        public void GenerateViewFromXml(string xml)
        {
            //Create Configuration out of xml string
            try
            {
                var configuration = ConfigurationProvider.GenerateConfiguration(xml);
                GenerateViewFromConfiguration(configuration);
            }
            catch (DocumentParameterDesignerException e)
            {
                // Prefers the inner exception's message. Exceptions of other types are not caught
                // here.
                ShowErrorMessage?.Invoke(e.InnerException?.Message ?? e.Message);
            }
        }

        /// <summary>
        /// Generates a configuration within the UI out of the given configuration. It creates all necessary ui components and
        /// adapts the UI to the given configuration.
        /// </summary>
        /// <param name="configuration"></param>
        internal void GenerateViewFromConfiguration(Configuration configuration)
        {
            // A failure while rebuilding is reported through ShowErrorMessage, and the history is
            // then left as it is, so a partly rebuilt view is not recorded.
            try
            {
                //Clear all Tabitems aka Views
                ClearTabItems?.Invoke();
                // Config nodes are cleared before the tabs are rebuilt. View nodes are cleared
                // only after every view's controls have been gathered into the lookup, which the
                // node classification below needs.
                ConfigCustomDataNodes.Clear();

                //Adapt Control to use parameters from the configuration
                WindowName = configuration.CustomContentSection.Name;
                WindowWidth = configuration.CustomContentSection.WindowWidth;
                WindowHeight = configuration.CustomContentSection.WindowHeight;

                //Script
                Script = configuration.Views?.Script ?? configuration.CustomContentSection.Views?.Script;
                // Raised on every rebuild, even when the value is unchanged and the setter sends
                // no PropertyChanged, so the script editor is always reset.
                ScriptValueChanged?.Invoke(Script);

                //DataSources
                DataSources = XmlHelper.SerializeWithoutXmlDecleration((configuration.DataSources ?? configuration.CustomContentSection.DataSources));
                // Raised even when the serialized data sources equal the current value, mirroring
                // the script event above.
                DataSourcesValueChanged?.Invoke(DataSources);

                var lookUp = new List<BaseControl>();
                //Create a tab for every avaibale view item
                if (configuration.AllViews.Any())
                {
                    //Add a tab foreach one view item
                    foreach (var view in configuration.AllViews)
                    {
                        AddTab?.Invoke(view);
                        lookUp.AddRange(view.Rows.SelectMany(row => row.Controls, (row, control) => control));
                    }
                }

                //Clear ui
                ViewCustomDataNodes.Clear();

                //All custom data nodes which can be found within the view part of the doc param must be moved to the config part of the window
                if (configuration.CustomContentSection.DataNodes.Any())
                {
                    foreach (var node in configuration.CustomContentSection.DataNodes)
                    {
                        // Null entries in the data node list are skipped.
                        if (node == null)
                        {
                            continue;
                        }

                        // A node whose Id matches any control in any view belongs to the view
                        // part. It is linked both ways with every matching control, so duplicate
                        // Ids register several controls.
                        if (lookUp.Any(c => Equals(c.Id, node.Id)))
                        {
                            node.Deletable = false;
                            lookUp.Where(c => Equals(c.Id, node.Id)).ForEach(c =>
                            {
                                node.RegisterOppositeElements(c);
                                c.RegisterOppositeElements(node);
                            });

                            ViewCustomDataNodes.Add(node);

                            continue;
                        }

                        node.ParameterPropertyChanged += ConfigCustomDataNodeOnParameterPropertyChanged;
                        node.RemoveElement += CustomDataNodeOnRemoveElement;
                        ConfigCustomDataNodes.Add(node);
                    }
                }

                // Controls that need a custom data node but have no node with the same Id in
                // either list get one generated. Checking both lists keeps a node from being
                // created twice for one Id.
                foreach (var control in lookUp.Where(c =>
                    c.IncludeCustomDataNode && !ViewCustomDataNodes.Concat(ConfigCustomDataNodes).Any(d => Equals(d.Id, c.Id))))
                {
                    ViewCustomDataNodes.Add(ControlFactory.Create(control, true));
                }

                //Do not add any history entries
                ItemChanged?.Invoke(null, false);
            }
            catch (Exception e)
            {
                ShowErrorMessage?.Invoke(e.Message);
                return;
            }

            //Populate the history
            ConfigurationProvider.PopulateHistory(configuration);
        }

        /// <summary>
        /// Undo all configuration changes
        /// </summary>
        public void Undo()
        {
            // The history position moves first, and the flags are refreshed, before the view is
            // rebuilt from the configuration now current.
            Providers.ConfigurationProvider.Undo();
            Update();

            //Rebuild the configuration from the current memory representation
            Providers.ConfigurationProvider.DisableHistory();
            GenerateViewFromConfiguration(Providers.ConfigurationProvider.CurrentConfiguration);
            Providers.ConfigurationProvider.EnableHistory();
        }

        /// <summary>
        /// Redo all undo operations
        /// </summary>
        public void Redo()
        {
            // Same order as Undo: move the history position, refresh the flags, then rebuild with
            // history disabled.
            Providers.ConfigurationProvider.Redo();
            Update();

            //Rebuild the configuration from the current memory representation
            Providers.ConfigurationProvider.DisableHistory();
            GenerateViewFromConfiguration(Providers.ConfigurationProvider.CurrentConfiguration);
            Providers.ConfigurationProvider.EnableHistory();
        }

        /// <summary>
        /// Update undo/redo actions and xml source code.
        /// </summary>
        private void Update()
        {
            // The XML is not reassigned here; the notification only makes bindings read the
            // current value again.
            NotifyPropertyChanged(nameof(CanRedo));
            NotifyPropertyChanged(nameof(CanUndo));
            NotifyPropertyChanged(nameof(XmlSourceCode));
        }

        /// <summary>
        /// Remove a specific custom data node from the config part
        /// </summary>
        /// <param name="element">Custom data node to remove</param>
        private void CustomDataNodeOnRemoveElement(DocumentParameterElement element)
        {
            // A direct cast: an element that is not a DesignerCustomDataNode throws, and null
            // stays null. Only the config list is touched; removing a node that is not in it does
            // nothing.
            var customDataNode = (DesignerCustomDataNode)element;
            if (customDataNode != null)
            {
                ConfigCustomDataNodes.Remove(customDataNode);
            }
        }

        /// <summary>
        /// Switches the contained toolbox elements, depending on the given element type
        /// </summary>
        /// <param name="type">Denotes which toolbox should be selected</param>
        public void SwitchToolboxElements(ParameterType type)
        {
            // Any other ParameterType leaves the toolbox unchanged, though the notification is
            // still sent.
            switch (type)
            {
                // The prototype collections are swapped by reference, not copied, so the same
                // element instances come back on every switch, and the notification below is what
                // lets the view pick up the new collection.
                case ParameterType.CustomDataNode: ToolboxElements = CustomDataNodeToolboxElements; break;
                case ParameterType.BaseControl: ToolboxElements = BaseControlToolboxElements; break;
            }

            NotifyPropertyChanged(nameof(ToolboxElements));
        }

        /// <summary>
        /// Deletes the currently selected element
        /// </summary>
        public void DeleteSelectedElement()
        {
            //Remove all configurations which are created out of the view part
            if (SelectedControl.Id is string id && !string.IsNullOrEmpty(id))
            {
                // The matches are copied with ToList, so the loop is unaffected if Delete removes
                // a node from the collection.
                foreach (var customNode in ConfigCustomDataNodes.Where(c => Equals(c.Id, id)).ToList())
                {
                    customNode.Delete();
                } 
            }


            // Only base controls are deleted directly. Other selected elements are removed only
            // through the Id match above.
            if (SelectedControl is BaseControl baseControl)
            {
                SelectedControl.Delete();
            }

            // Clearing the selection also unselects the deleted element and updates
            // IsControlSelected.
            SelectedControl = null;
        }

        /// <summary>
        /// Enables or disables the visibility of the grid lines
        /// </summary>
        /// <param name="show">true - enable, false - disable</param>
        public void EnableGridLines(bool show)
        {
            // The setting lives on a shared singleton, so the change reaches every view model
            // listening to it.
            Providers.SettingsProvider.Instance.ShowGridLines = show;
            NotifyPropertyChanged(nameof(ShowGridLines));
        }
    }
}
