/*
 * Backs a settings dialog for a user-defined data source: it holds a DataSourceConfiguration whose
 * name and file path decide whether loading is possible. Assigning a DataTable to InputData
 * derives the selectable columns from the table's XML schema, then rebuilds the field mappings
 * against those columns. Configuration must be set before the name, file, header or data
 * properties are used, because their accessors read it directly. Deleting is handed to the parent
 * search mask view model.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using AddressProvider.UserDefinedAddressProvider.Views;
using JalneTro.Core.DialogService;
using JalneTro.Shared;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Resources;
using JalneTro.Controls;
using ExcelDataReader;
using System.Xml.Linq;
using System.Diagnostics;
using System.Xml.XPath;
using System.Xml;
using System.Data;

namespace AddressProvider.UserDefinedAddressProvider.ViewModels
{
    internal class SettingsDlgViewModel : BaseModel, IDialogViewModel
    {
         
        #region dependencies
 
        private readonly SearchMaskViewModel parentViewModel;

        #endregion dependencies

        #region Properties

        private DataTable inputData;

        public DataSourceConfiguration Configuration { get; set; }

        public string DataSourceName
        {
            get { return Configuration.DataSourceName; }
            set
            {
                // Unchanged values return early so no change notifications are raised.
                if (Configuration.DataSourceName == value) return;

                Configuration.DataSourceName = value;                
                // CanLoad and IsDatasourceReady are computed from this name, so both are
                // re-raised.
                RaisePropertyChanged(() => CanLoad);
                RaisePropertyChanged(() => IsDatasourceReady);
            }
        }

        public string SourceFileName
        {
            get { return Configuration.SourceFileName; }
            set
            {
                if (Configuration.SourceFileName == value) return;
                
                Configuration.SourceFileName = value;                
                RaisePropertyChanged(() => CanLoad);
                RaisePropertyChanged(() => IsDatasourceReady);
            }
        }

        public string SourceFileFilter
        {
            get { return Resource.SourceFileFilter; }
        }

        public DataTable InputData
        {
            get { return inputData; }
            set
            {
                // Only the same instance is skipped; a different table with identical content
                // still triggers a full rebuild.
                if (ReferenceEquals(inputData, value)) return;

                // Columns must be rebuilt before mappings, since LoadMappings resolves each
                // mapping path against AvailableColumns.
                LoadInputData(value);
                LoadMappings();
   
                inputData = value;
                RaisePropertyChanged(() => IsDatasourceReady);
                RaisePropertyChanged(() => ShowMessage);
                RaisePropertyChanged(() => InputData);
                RaisePropertyChanged(() => AvailableColumns);
                RaisePropertyChanged(() => Configuration.Mapping.ContactMapping);
            }
        }

        public ObservableCollection<Pair<string, string>> AvailableColumns { get; private set; }

        public ObservableCollection<MappingElement> Mappings { get; set; }

        public bool FirstRowAsHeaders
        {
            get { return Configuration.FirstRowAsHeaders; }
            set { Configuration.FirstRowAsHeaders = value; }
        }

        /// <summary>
        /// Zeigt an, ob Laden bzw. Importieren möglich ist
        /// </summary>
        public bool CanLoad
        {
            get
            {
                // Example: name "Customers" with an empty file name gives false; with both filled
                // it gives true even before any data is loaded, unlike IsDatasourceReady, which
                // also needs InputData.
                return !(string.IsNullOrEmpty(SourceFileName) || string.IsNullOrEmpty(DataSourceName));
            }
        }

        public bool IsDatasourceReady
        {
            get
            {
                return !(string.IsNullOrEmpty(DataSourceName) || string.IsNullOrEmpty(SourceFileName) || InputData == null);
            }
        }

        public bool ShowMessage { get { return !IsDatasourceReady; } }

        #endregion Properties

        #region Constructors

        public SettingsDlgViewModel(SearchMaskViewModel parentViewModel, IDialogService dialogService)
        {
            this.parentViewModel = parentViewModel;

            // Registers the dialog view for this view model type as soon as the view model is
            // created.
            dialogService.RegisterView<SettingsDlgView, SettingsDlgViewModel>();

            AvailableColumns = new ObservableCollection<Pair<string, string>>();
            Mappings = new ObservableCollection<MappingElement>();
        }

        #endregion

        #region IDialogViewModel

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        #endregion IDialogViewModel

        #region delete

        public void DeleteConfiguration()
        {
            // Does nothing when no configuration is selected or there is no parent to delete it
            // from.
            if ((Configuration == null) || (parentViewModel == null)) return;

            parentViewModel.DeleteSelectedConfiguration();
        }

        #endregion delete

        #region Import datasource

        private void LoadInputData(DataTable data)
        {
            if (data == null) return;

            AvailableColumns.Clear();
            // The placeholder with an empty key and "-" as display text is what LoadMappings falls
            // back to for empty or unknown paths.
            AvailableColumns.Add(new Pair<string, string>("", "-"));

            // The table's schema is written as XSD text so that the schema's element names, rather
            // than only ColumnName, can serve as mapping keys.
            var writer = new StringWriter();
            data.WriteXmlSchema(writer);
            var xschema = XElement.Parse(writer.ToString());

            var nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
            nsmgr.AddNamespace("msdata", "urn:schemas-microsoft-com:xml-msdata");
            // Without a DataSet element, AvailableColumns keeps only the placeholder.
            var dataSetElement = xschema.XPathSelectElement("//xs:element[@msdata:IsDataSet='true']", nsmgr);
            if (dataSetElement == null) return;

            XNamespace msData = "urn:schemas-microsoft-com:xml-msdata";
            var madDataTableAttribute = dataSetElement.Attribute(msData + "MainDataTable");
            if ((madDataTableAttribute == null) || (string.IsNullOrEmpty(madDataTableAttribute.Value))) return;

            // For example, MainDataTable "Contacts" yields "//Contacts", which selects every
            // element with that name anywhere in a document.
            Configuration.Mapping.ContactItemXPath = "//" + madDataTableAttribute.Value;

            var elements = dataSetElement.XPathSelectElements($"//xs:element[@name='{madDataTableAttribute.Value}']/xs:complexType/xs:sequence/xs:element", nsmgr)
                .Select(x => x.Attribute("name").Value).ToList();
            // Element names and columns are paired by position, so a count mismatch logs a warning
            // and leaves only the placeholder.
            if (elements.Count != data.Columns.Count)
            {
                Trace.TraceWarning("UserDefinedAddressProvider read error: Wrong number of columns");
                return;
            }

            var index = 0;
            foreach (var element in elements)
                AvailableColumns.Add(new Pair<string, string>(element, data.Columns[index++].ColumnName));
        }

        private void LoadMappings()
        {
            if (Configuration == null) return;

            Mappings.Clear();

            foreach (var mapping in Configuration.Mapping.ContactMapping)
            {
                // An empty path takes the placeholder; a path with no matching column gives null
                // here, which the next line replaces with the placeholder.
                var column = string.IsNullOrEmpty(mapping.Path) ? AvailableColumns.First() : AvailableColumns.FirstOrDefault(x => x.Left == mapping.Path);
                var element = new MappingElement(mapping, column ?? AvailableColumns.First());
                Mappings.Add(element);
            }
            // The sorted list is materialized before clearing, because OrderBy reads Mappings
            // lazily and would otherwise see an empty collection; refilling the same collection
            // keeps bound views attached to it.
            var sortedMappings = Mappings.OrderBy(x => x.DisplayText).ToList();
            Mappings.Clear();
            foreach (var element in sortedMappings)
                Mappings.Add(element);
        }
        #endregion Import datasource
    }
        
}
