/*
 * Drives the search mask. Initialize loads the interface definition and creates one
 * PropertyViewModel per read-write property, ordered by Position, all sharing one EgdvQuery. Edits
 * flow into that query and come back through a callback that re-raises the change and re-evaluates
 * SearchCommand. Search sends the query and reports either the contacts converted from the result
 * or an error, wrapped in the provider's begin and end events. Before Initialize, the named
 * properties resolve to detached models that are not tied to the query.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using System.IO;

using System.ServiceModel;
using ElvoVo;

using JalneTro.Shared.Helper;
using System.Windows.Media.Imaging;
using JalneTro.Shared.Contact;
using JalneTro.Controls;
using JalneTro.Controls.Prism;
using AddressProvider.EGDVAddressProvider.Client;
using AddressProvider.EGDVAddressProvider.Views;

namespace AddressProvider.EGDVAddressProvider.ViewModels;

public class SearchMaskViewModel : BaseModel
{
    string? displayName;
    bool canSearch = true;
    string searchLabelTitle = "Title von XML Settings";
    readonly EGDVAddressProvider provider;
    readonly EgdvQuery query;

    public ObservableCollection<PropertyViewModel> Properties { get; set; }
    public Control? SearchMask { get; set; } = null;
    public BitmapSource? Icon { get; set; }
    public DelegateCommand SearchCommand { get; set; }
    public DelegateCommand DetailCommand { get; set; }
    public string? DisplayName
    {
        get => displayName;
        set {
            displayName = value;
            RaisePropertyChanged(() => DisplayName!);
        }
    }

    public string SearchLabelTitle
    {
        get { return searchLabelTitle; }
        set
        {
            if (Equals(searchLabelTitle, value))
                return;
            searchLabelTitle = value;
            RaisePropertyChanged(() => SearchLabelTitle);
        }
    }

    public SearchMaskViewModel(EGDVAddressProvider provider)
    {
        this.provider = provider;
        Properties = new ObservableCollection<PropertyViewModel>();
        query = new EgdvQuery();

        SearchCommand = new DelegateCommand(Search, CanSearch);
        DetailCommand = new DelegateCommand(Detail);

        Icon = provider.Icon;
        DisplayName = provider.DisplayName;
        SearchMask = provider.SearchMask;

        // The provider's begin and end events toggle canSearch, which CanSearch reads, so a second
        // search cannot start while one is running.
        provider.EndSearchEvent += (o, args) => canSearch = true;
        provider.BeginSearchEvent += (o, args) => canSearch = false;
    }

    public void Initialize()
    {
        EgdvClient client = provider.GetEgdvClient();
        try
        {
            EgdvDefinition definition = client.GetInterfaceDefinition();
            // The fields are rebuilt only when the definition has properties; a failed or empty
            // definition keeps the previous fields.
            if (definition.Definitions.Any())
            {
                Properties.Clear();
                definition.Definitions.OrderBy(x => x.Position)
                    .Where(x => x.AccessType == AccessType.ReadWrite)
                    .ToList()
                    .ForEach(x => Properties.Add(new PropertyViewModel(x, query, propertyName =>
                    {
                        RaisePropertyChanged(propertyName);
                        SearchCommand.RaiseCanExecuteChanged();
                    })));
            }

            // The client is closed on success and aborted on any exception. Exceptions are not
            // reported here, so a failed load leaves the mask unchanged.
            client.Close();
        }
        catch (CommunicationException)
        {
            client.Abort();
        }
        catch (TimeoutException)
        {
            client.Abort();
        }
        catch (Exception)
        {
            client.Abort();
        }
    }

    bool CanSearch()
    {
        // Searching needs both no running search and at least one filled field in the shared
        // query.
        return canSearch && query.Any();
    }

    public PropertyViewModel GetPropertyViewModel(string key)
    {
        // A key not found in Properties gets a new detached model with an empty value on every
        // call. Its getter therefore returns an empty string, and a value set on it is not kept.
        return Properties.FirstOrDefault(x => x.Key == key)!
            ?? new PropertyViewModel(key, string.Empty);
    }

    void SetPropertyViewModel(string name, string value)
    {
        PropertyViewModel model = GetPropertyViewModel(name);
        if (value == model.Value)
            return;
        model.Value = value;
        // The change is raised on this view model for the bound property name. The field's own
        // view model has already pushed the value into the query.
        RaisePropertyChanged(name);
    }
    #region Properties

    /// <summary>
    /// This property works only if the definition contains a read-write property with exactly this
    /// key.
    /// </summary>
    public string? Personennummer
    {
        get { return GetPropertyViewModel(nameof(Personennummer)).Value; }
        set { SetPropertyViewModel(nameof(Personennummer), value!); }
    }

    public string? Versichertennummer
    {
        get { return GetPropertyViewModel(nameof(Versichertennummer)).Value; }
        set { SetPropertyViewModel(nameof(Versichertennummer), value!); }
    }

    public string? Rufname
    {
        get { return GetPropertyViewModel(nameof(Rufname)).Value; }
        set { SetPropertyViewModel(nameof(Rufname), value!); }
    }

    public string? AmtlicherName
    {
        get { return GetPropertyViewModel(nameof(AmtlicherName)).Value; }
        set { SetPropertyViewModel(nameof(AmtlicherName), value!); }
    }

    public string? Geburtsdatum
    {
        get { return GetPropertyViewModel(nameof(Geburtsdatum)).Value; } 
        set { SetPropertyViewModel(nameof(Geburtsdatum), value!); }
    }
    #endregion

    #region Interface Mehtods
    internal void Search()
    {
        if (!CanSearch()) return;

        // Raising the begin event sets canSearch to false until RaiseEndSearch runs below.
        provider.RaiseBeginSearch();
        EgdvClient client = provider.GetEgdvClient();
        try
        {
            EgdvSearchResult result = client.Search(query);

            if (result.ResultState.State == StateType.Success)
            {
                provider.RaiseSearchResult(ConvertToContactList(result));
            }
            else
            {
                provider.RaiseErrorResult(result.ResultState.ErrorDescription!);
            }

            client.Close();
        }
        catch (CommunicationException)
        {
            client.Abort();
        }
        catch (TimeoutException ex)
        {
            client.Abort();
            provider.RaiseErrorResult(ex.Message);
        }
        catch (Exception ex)
        {
            client.Abort();
            provider.RaiseErrorResult(ex.Message);
        }

        // Runs after every handled outcome, so canSearch is reset to true and the provider sees
        // the search end.
        provider.RaiseEndSearch();
    }

    List<ContactItem> ConvertToContactList(EgdvSearchResult searchResult)
    {
        // The result is serialized to XML, run through the stylesheet embedded in this assembly
        // under the given resource name, and the output is read back as a ContactList.
        XDocument xsl = XDocument.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("AddressProvider.EGDVAddressProvider.ViewModels.OBRITRAProviderToContactList.xsl")!);
        XslCompiledTransform transformer = new();

        transformer.SafeLoadWithEmbeddedImportFiles(xsl.CreateReader());

        MemoryStream memoryX = new();
        UTF8Encoding encodOut = new();
        XmlTextWriter writer = new(memoryX, encodOut);

        transformer.Transform(XDocument.Parse(XmlHelper.Serialize(searchResult)).CreateReader(), writer);
        // The stream is rewound so that deserialization starts at the first byte the transform
        // wrote.
        memoryX.Position = 0;
        return XmlHelper.DeserializeNotStrict<ContactList>(memoryX).ContactItems;
    }
    #endregion

    void Detail()
    {
        // Opens a modal detail dialog that uses this view model as its DataContext, so edits made
        // there feed the same query. The dialog is owned by the window that holds the provider's
        // search mask.
        SearchMaskDetailView view = new() { DataContext = this };
        Window window = Window.GetWindow(provider.searchMask!)!;
        view.Owner = window;

        view.ShowDialog();
    }
}
