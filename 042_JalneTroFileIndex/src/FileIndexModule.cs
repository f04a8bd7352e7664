/*
 * Defines a document function, exported through MEF, that stores a file index in a Word document's
 * custom XML. The index is a set of named files sorted into configured folders, plus folder
 * properties. Execute(context, ...) takes the custom XML store from the template content, hands it
 * to the command-level Execute, and stores it back. The command-level Execute builds a
 * FileIndexDialogViewModel, either from the hidden node saved by an earlier run or from the
 * configuration XML, and may show FileIndexDialog. It then calls
 * GenerateCXMLDataSectionFromViewModel, which rebuilds the FileIndexData section's groups and
 * nodes from the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Document;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using System.Drawing;
using JalneTro.FileIndex.Configuration;
using JalneTro.FileIndex.Resources;
using JalneTro.FileIndex.View;
using JalneTro.FileIndex.ViewModel;
using JalneTro.Core.Helper;
using JalneTro.Shared.Helper;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.FileIndex.Data;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.FileIndex
{
    /// <summary>
    /// Exported twice under the same contract type: once as the Prism module named FileIndex and
    /// once as a plain IFunctionModule.
    /// </summary>
    [ModuleExport("FileIndex", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class FileIndexModule : BaseDocumentFunctionModule
    {
        #region Overrides

        /// <summary>
        /// Serves as the id of the hidden raw node that holds the whole serialized view model. It
        /// is also the prefix of every group id written below, as in FileIndex.Properties and
        /// FileIndex.Folder0.
        /// </summary>
        public const string CustomXmlDataNodeItem = "FileIndex";

        public const string ModuleName = "FileIndex";

        /// <summary>
        /// A new Guid is parsed on each read, but always from the same literal, so the value is
        /// equal across calls.
        /// </summary>
        public override Guid Id { get { return new Guid("0523061D-CC83-40A6-A0E9-AF6CF7A3FD57"); } }

        public override string Name { get { return "FileIndex"; } }

        public override string Version => "1.0";

        public override int FontAwesomeIcon => 0xf115;

        public override string DisplayName { get { return Resources.Resources.DocumentFunctionDisplayName; } }

        public override string Description { get { return Resources.Resources.DocumentFunctionDescription; } }

        /// <summary>
        /// Builds a fresh array on every read, so changing the returned array does not affect later
        /// reads.
        /// </summary>
        public override Guid[] MetaTemplateIds
        {
            get
            {
                return new Guid[]
                {
                    WordStyleTemplate.ID,
                    WordLayoutTemplate.ID,
                    WordTemplate.ID,
                    WordVirtualTemplate.ID
                };
            }
        }

        /// <summary>
        /// Read from the embedded defaultconfig.xml resource. Execute deserializes the resolved
        /// configuration into FileIndexConfiguration whenever no saved index is used.
        /// </summary>
        public override string DefaultConfiguration
        {
            get { return GetDefaultConfigurationFromResource("JalneTro.FileIndex.Configuration.defaultconfig.xml", true); }
        }

        /// <summary>
        /// Static, so the icon bytes are produced once, when the type is initialized. Its Command
        /// string equals the FileIndexUpdateCommand branch in Execute, which reopens the dialog on
        /// previously saved data.
        /// </summary>
        private static readonly List<DocumentFunctionUserCommand> FileIndexUserCommands = new List<DocumentFunctionUserCommand>
        {
            new DocumentFunctionUserCommand
            {
                Command = "FileIndexUpdateCommand",
                Image = GetPNGBytes(Resources.Resources.Icon),
                Name = "FileIndexUpdateCommand",
                Label = Resources.Resources.FileIndexDialogTitle
            }
        };

        public override IEnumerable<DocumentFunctionUserCommand> UserCommands => FileIndexUserCommands;
        
        #endregion

        #region Execution

        /// <summary>
        /// Fetches the custom XML store for the current template, runs the command on it, then
        /// writes the same store object back so that changes made by
        /// GenerateCXMLDataSectionFromViewModel reach the content container. The write-back happens
        /// even when the dialog was cancelled or nothing was changed.
        /// </summary>
        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            var command = GetCommand(context);
            var hwnd = context.GetService<IDocumentFunctionArgs>().WindowHandle;
            var customXmlStorePart = content.GetCurrentTemplateData<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.ICustomXmlStore>(true);
            var result = Execute(command, customXmlStorePart, hwnd, configuration);
            content.SetCurrentTemplateData<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.ICustomXmlStore>(customXmlStorePart);
            return result;
        }

        /// <summary>
        /// Dispatches on the command string. InitialData shows the dialog seeded from
        /// configuration. SilentInitialData does the same without a dialog, so result stays true
        /// and the configuration defaults are written directly. FileIndexUpdateCommand seeds the
        /// dialog from saved data when it exists. DesignData writes sample data. Any other string
        /// returns OK without touching the store.
        /// </summary>
        public ExecutionResult Execute(string command, ICustomXmlStore customXmlStore, IntPtr hwnd, string configuration)
        {
            // A null command is only logged as a warning and is still reported as success.
            if (command == null)
            {
                Trace.TraceWarning(this.Name + ": Missing command");
                return ExecutionResult.OK();
            }
            
            bool silent = command == "SilentInitialData";
            bool result = true;
            if (command == "InitialData" || command == "SilentInitialData" || command == "FileIndexUpdateCommand")
            {
                FileIndexDialogViewModel viewModel = null;

                var updateCommand = command == "FileIndexUpdateCommand";
                // Looks for the hidden node that an earlier run stored under section FileIndexData
                // with id FileIndex. If the section or the node is missing, viewModel stays null
                // and the configuration path below takes over.
                if (updateCommand)
                {
                    var partOnly = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
                    partOnly.CreateSections();
                    var customContentSection =
                        partOnly.Sections.FirstOrDefault(s => s.Name == "FileIndexData");
                    if (customContentSection != null)
                    {
                        var customDataNode =
                            customContentSection.DataNodes.FirstOrDefault(cdn => cdn.Id == CustomXmlDataNodeItem);
                        if (customDataNode != null)
                        {
                            // The node is read as TextNode text, or else cast to RawTextNode. A
                            // node of any other type would throw InvalidCastException here.
                            // GenerateCXMLDataSectionFromViewModel writes this node as a
                            // RawTextNode.
                            var fileIndexPart = XmlHelper.DeserializeNotStrict<FileIndexCxmlPart>(
                                customDataNode is TextNode
                                    ? ((TextNode) customDataNode).Text
                                    : ((RawTextNode) customDataNode).Value);

                            viewModel = new FileIndexDialogViewModel(fileIndexPart);
                        }
                    }
                }

                // Reached for both InitialData commands and for an update that finds no saved
                // data. A first update therefore starts from configuration but still goes through
                // the Changed check below.
                if (viewModel == null)
                {
                    viewModel = new FileIndexDialogViewModel(XmlHelper.DeserializeNotStrict<FileIndexConfiguration>(GetCurrentConfiguration(configuration)));
                }
                
                var fileIndexDialog = new FileIndexDialog
                {
                    DataContext = viewModel
                };
                // The nullable result of ShowDialog is read through Value, so a dialog that is not
                // confirmed gives false and leads to ExecutionResult.Cancelled.
                if (!silent)
                {
                    result = DialogHelper.ShowDialog(
                            fileIndexDialog,
                            owner: hwnd,
                            center: true).Value;
                }
                // Initial runs write after any confirmed or silent run. An update writes only if
                // some file, folder or property raised PropertyChanged. Example: opening an update
                // and pressing OK without edits gives result true but Changed false, so the
                // section is left as it was.
                if( result && (!updateCommand || viewModel.Changed))
                {
                    GenerateCXMLDataSectionFromViewModel(customXmlStore, viewModel);
                }
            }
            else if (command == "DesignData")
            {
                // Generate dummy data
                FileIndexDialogViewModel viewModel = new FileIndexDialogViewModel();
                // Uses the parameterless constructor, which fills four folders, three properties
                // and 25 files.
                GenerateCXMLDataSectionFromViewModel(customXmlStore, viewModel);
            }

            if (!result)
            {
                return ExecutionResult.Cancelled();
            }
            return ExecutionResult.OK();
        }

        /// <summary>
        /// Rebuilds the FileIndexData section from scratch: one group of property nodes, one group
        /// for each folder holding at least one selected, non-new file, and one hidden raw node
        /// with the serialized view model. The section is created when absent and cleared
        /// otherwise, so repeated runs do not pile up nodes.
        /// </summary>
        private void GenerateCXMLDataSectionFromViewModel(ICustomXmlStore customXmlStore, FileIndexDialogViewModel viewModel)
        {
            var customXmlStorePart = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
            customXmlStorePart.CreateSections();

            var customDataSection =
                customXmlStorePart.Sections.FirstOrDefault(
                    s => s.Name == "FileIndexData");
            if (customDataSection == null)
            {
                // Create new custom data section
                customDataSection = new CustomContentSection
                {
                    Name = "FileIndexData"
                };
                customXmlStorePart.Sections.Add(customDataSection);
            }

            // Reset the custom datanodes in this section
            customDataSection.DataNodes.Clear();
            customDataSection.DataNodeGroups.Clear();
            // First the properties

            int folderCount = 0;

            // Property nodes are numbered by position: three properties give Property0, Property1
            // and Property2, each labelled with the property's display name.
            var propertiesGroup = new CustomDataNodeGroup { Id = $"{CustomXmlDataNodeItem}.Properties" };

            customDataSection.DataNodeGroups.Add(propertiesGroup);

            int propertyValueCount = 0;
            foreach (var value in viewModel.FolderProperties)
            {
                var property =
                    new TextNode
                    {
                        Id = "Property" + propertyValueCount,
                        Text = value.Value,
                        Label = value.DisplayName
                    };
                propertiesGroup.DataNodes.Add(property);
                propertyValueCount++;
            }

            // Create groups for every used folder
            for (var folderIndex = 0; folderIndex < viewModel.Folders.Count; folderIndex++)
            {
                // Relies on every file's SelectedFolders having one entry per folder, in folder
                // order. FileViewModel sizes that array from the folder list. The query below is
                // lazy and is enumerated twice, once by Any and once by the loop.
                var folder = viewModel.Folders[folderIndex];

                // Select all files which are selected for this folder and which are not new.
                var selectedFiles = viewModel.Files.Where(f => f.SelectedFolders[folderIndex].Value && !f.IsNew);
                // A folder without qualifying files gets no group. The blank placeholder row never
                // qualifies because its IsNew is true.
                if (selectedFiles.Any())
                {
                    int fileCount = 0;
                    // folderCount advances only for groups actually written, so group ids stay
                    // contiguous. If only folders 0 and 2 have files, they become
                    // FileIndex.Folder0 and FileIndex.Folder1.
                    var folderGroupId = $"{CustomXmlDataNodeItem}.Folder" + folderCount;
                    var folderGroup = new CustomDataNodeGroup
                    {
                        Id = folderGroupId
                    };
                    customDataSection.DataNodeGroups.Add(folderGroup);

                    var folderName =
                        new TextNode
                        {
                            Id = "Name",
                            Text = folder.DisplayName
                        };
                    folderGroup.DataNodes.Add(folderName);

                    var folderDescription = new TextNode
                    {
                        Id = "Description",
                        Text = folder.Description
                    };
                    folderGroup.DataNodes.Add(folderDescription);

                    foreach (var selectedFile in selectedFiles)
                    {
                        // File ids restart at zero in each folder group, so one file can be
                        // File0Name in one group and File3Name in another.
                        var fileBaseId = "File" + fileCount;
                        
                        var fileName = new TextNode
                        {
                            Id = fileBaseId + "Name",
                            Text = selectedFile.Name
                        };
                        folderGroup.DataNodes.Add(fileName);
                        fileCount++;
                    }
                    folderCount++;
                }
            }

            // Keeps the full view model, including files checked in no folder, so that
            // FileIndexUpdateCommand can rebuild the dialog state. The node is marked not visible.
            var dataNode = new RawTextNode { Id = CustomXmlDataNodeItem, Value = XmlHelper.Serialize(viewModel.AsCxmlPart()) };

            dataNode.Visible = false;
            customDataSection.DataNodes.Add(dataNode);

            // CreateContent runs only after every group and node has been added, and the part is
            // stored back right after.
            customXmlStorePart.CreateContent();
            customXmlStore.UpdateOrCreateCustomXmlPart(customXmlStorePart);
        }

        /// <summary>
        /// MEF creates the exported instance through this parameterless constructor.
        /// </summary>
        public FileIndexModule()
        {
        }

#endregion
    }
}
