/*
 * Backs the address search mask with three modes chosen by SelectedIndex: a multi-field normal
 * search, a search on one chosen column, and a phone search. Every field setter re-evaluates
 * CanSearch, which needs the provider to be idle and at least one field filled. The provider's
 * begin and end events keep the canSearch flag in step with a running search. Search passes the
 * active mode's inputs to CobraCommand and turns the resulting DataSet into XML. An embedded XSL
 * stylesheet then maps that XML to a ContactList, which is handed back through the provider's
 * events. The column list for custom search comes from the database's columns, renamed through
 * Translator and localized through a resource lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using JalneTro.Controls;
using JalneTro.Controls.Prism;


namespace AddressProvider.CobraAddressProvider.ViewModels
{
  /// <summary>
  /// View model for the provider's search UI. It keeps every input field, the chosen search mode,
  /// and the column picked for custom search.
  /// </summary>
  internal class SearchMaskViewModel : BaseModel
  {
    /// <summary>
    /// Static, so all instances share one lookup. It turns a translated column name into a
    /// localized label, or gives null or empty when no resource exists.
    /// </summary>
    private static ResourceByStringLookupBase s_resourceLookup = new ResourceByStringLookup();

    private readonly CobraAddressProvider provider;

    /// <summary>
    /// True while no search is running. The provider's begin and end events flip it, and CanSearch
    /// reads it before anything else.
    /// </summary>
    private bool canSearch = true;

    // ReSharper disable InconsistentNaming
    private readonly CobraCommand cobraCommand;
    /// <summary>
    /// The list position is the mode number that Search checks: 0 is normal, 1 is custom and 2 is
    /// phone. Reordering these entries would change which query runs for each choice.
    /// </summary>
    private readonly List<string> comboBoxItems = new List<string>
                                                  {
                                                    Resource.ComboBoxNormalSearch, // Index 0
                                                    Resource.ComboBoxCustomSearch, // Index 1
                                                    Resource.ComboBoxPhoneSearch // Index 2
                                                  };

    /// <summary>
    /// Each entry pairs a translated column name (Item1) with its display label (Item2).
    /// SetListItem refills it every time ListBoxItems is read.
    /// </summary>
    private readonly List<Tuple<string, string>> listBoxItems = new List<Tuple<string, string>>();

    /// <summary>
    /// Current search mode as an index into comboBoxItems. It starts at 0, the normal search.
    /// </summary>
    private int selectedIndex;
    /// <summary>
    /// Column chosen for custom search. It stays null until the user picks one, and Search then
    /// runs no custom query.
    /// </summary>
    private Tuple<string, string> selectedIndexListBox;
    private string searchCity = string.Empty;
    private string searchCompany = string.Empty;
    private string searchCompanyNumber = string.Empty;
    private string searchCountry = string.Empty;
    private string searchFirstName = string.Empty;
    private string searchLastName = string.Empty;
    private string searchPhoneNumber = string.Empty;
    private string searchStreet = string.Empty;
    private string searchText = string.Empty;
    private string searchZip = string.Empty;
    // ReSharper restore InconsistentNaming


    public SearchMaskViewModel(CobraAddressProvider provider)
    {
      this.provider = provider;

      cobraCommand = new CobraCommand();

      // The command's CanExecute is CanSearch. Every setter below calls RaiseCanExecuteChanged so
      // that bound buttons re-query it after each edit.
      SearchCommand = new DelegateCommand(Search, CanSearch);

      Icon     = provider.Icon;
      DisplayName = provider.DisplayName;
      SearchMask = provider.SearchMask;

      // Writes the field directly rather than going through CanSearchView, so neither a property
      // change for CanSearchView nor CanExecuteChanged is raised from here.
      provider.BeginSearchEvent += (o, args) =>
                                   {
                                     // Eingabefelder Sperren während der Suche läuft...
                                     canSearch = false;
                                   };

      provider.EndSearchEvent += (o, args) =>
                                 {
                                   //Alle Eingabefelder Frei geben...
                                   canSearch = true;
                                 };
    }

    public bool IsAvailable { get; set; }
    public Control SearchMask { get; set; }
    public BitmapSource Icon { get; set; }
    public string DisplayName { get; set; }
    public DelegateCommand SearchCommand { get; set; }

    /// <summary>
    /// Setter route for the search flag that, unlike the event handlers, also notifies bindings and
    /// re-queries SearchCommand.
    /// </summary>
    public bool CanSearchView
    {
      get { return canSearch; }
      set
      {
        canSearch = value;
        RaisePropertyChanged(() => CanSearchView);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Needs an idle provider and at least one non-empty input from any mode. It does not check
    /// SelectedIndex. For example, with only SearchCity set to "Berlin" and the phone mode
    /// selected, it returns true, and Search then runs the phone query with an empty
    /// SearchPhoneNumber.
    /// </summary>
    private bool CanSearch()
    {
      return canSearch &&
             (!string.IsNullOrEmpty(SearchCity) ||
              !string.IsNullOrEmpty(SearchCompany) ||
              !string.IsNullOrEmpty(SearchCompanyNumber) ||
              !string.IsNullOrEmpty(SearchCountry) ||
              !string.IsNullOrEmpty(SearchFirstName) ||
              !string.IsNullOrEmpty(SearchLastName) ||
              !string.IsNullOrEmpty(SearchPhoneNumber) ||
              !string.IsNullOrEmpty(SearchStreet) ||
              !string.IsNullOrEmpty(SearchText) ||
              !string.IsNullOrEmpty(SearchZip));
    }

    /// <summary>
    /// All the search-field setters follow the same pattern: store the value, notify the binding,
    /// and re-query CanSearch so the command's enabled state follows the input.
    /// </summary>
    public string SearchFirstName
    {
      get { return searchFirstName; }
      set
      {
        searchFirstName = value;
        RaisePropertyChanged(() => SearchFirstName);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchLastName
    {
      get { return searchLastName; }
      set
      {
        searchLastName = value;
        RaisePropertyChanged(() => SearchLastName);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchCompany
    {
      get { return searchCompany; }
      set
      {
        searchCompany = value;
        RaisePropertyChanged(() => SearchCompany);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchCompanyNumber
    {
      get { return searchCompanyNumber; }
      set
      {
        searchCompanyNumber = value;
        RaisePropertyChanged(() => SearchCompanyNumber);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchCountry
    {
      get { return searchCountry; }
      set
      {
        searchCountry = value;
        RaisePropertyChanged(() => SearchCountry);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchCity
    {
      get { return searchCity; }
      set
      {
        searchCity = value;
        RaisePropertyChanged(() => SearchCity);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchZip
    {
      get { return searchZip; }
      set
      {
        searchZip = value;
        RaisePropertyChanged(() => SearchZip);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchStreet
    {
      get { return searchStreet; }
      set
      {
        searchStreet = value;
        RaisePropertyChanged(() => SearchStreet);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public int SelectedIndex
    {
      get { return selectedIndex; }
      set
      {
        selectedIndex = value;
        RaisePropertyChanged(() => SelectedIndex);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public List<string> ComboBoxItems
    {
      get { return comboBoxItems; }
    }

    /// <summary>
    /// Reading this property rebuilds the list by calling SetListItem. Each read can therefore
    /// query the database for columns when IsAvailable is true.
    /// </summary>
    public List<Tuple<string, string>> ListBoxItems
    {
      get
      {
        SetListItem();
        return listBoxItems;
      }
    }

    public Tuple<string, string> SelectedIndexListBox
    {
      get { return selectedIndexListBox; }
      set
      {
        selectedIndexListBox = value;
        RaisePropertyChanged(() => SelectedIndexListBox);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchText
    {
      get { return searchText; }
      set
      {
        searchText = value;
        RaisePropertyChanged(() => SearchText);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    public string SearchPhoneNumber
    {
      get { return searchPhoneNumber; }
      set
      {
        searchPhoneNumber = value;
        RaisePropertyChanged(() => SearchPhoneNumber);
        SearchCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Runs one search for the active mode, always bracketed by RaiseBeginSearch and
    /// RaiseEndSearch. Any failure is logged and reported through RaiseError instead of being
    /// thrown to the caller.
    /// </summary>
    private void Search()
    {
      if (!CanSearch())
      {
        return;
      }

      try
      {
        // Through BeginSearchEvent this clears canSearch, so the command is disabled until the
        // finally block runs RaiseEndSearch.
        provider.RaiseBeginSearch();

        // Init the variable
        cobraCommand.ConnectionString = provider.ConnString;
        cobraCommand.QuerySearchNormal = provider.QuerySearchNormal;
        cobraCommand.QuerySearchCustom = provider.QuerySearchCustom;
        cobraCommand.QuerySearchPhone  = provider.QuerySearchPhone;

        // Starts as an empty DataSet. In custom mode with no column chosen, that empty set goes
        // through the transform and yields an empty result.
        var ds = new DataSet();

        if (selectedIndex == 0)
        {
          // Normal Search Mask...
          ds = cobraCommand.Search(searchCompany,
                                   searchLastName,
                                   searchFirstName,
                                   searchStreet,
                                   searchZip,
                                   searchCity,
                                   searchCountry,
                                   searchCompanyNumber);
        }
        else if (selectedIndex == 1)
        {
          // Custom Search Mask...
          if (selectedIndexListBox != null)
          {
            // Item1 is the name produced by Translator.TranslateToUsername, not necessarily the
            // raw database column name.
            ds = cobraCommand.Search(selectedIndexListBox.Item1, searchText);
          }
        }
        else if (selectedIndex == 2)
        {
          // Phone Search Mask...
          ds = cobraCommand.Search(searchPhoneNumber);
        }
        else
        {
          // Any mode index outside 0 to 2 ends up in the catch below and is reported as a search
          // error.
          throw new ArgumentException("Not Search Type selected");
        }

        // The stylesheet is an embedded resource found by its full manifest name, so renaming the
        // file or its namespace breaks every search. It is loaded and compiled anew on each call.
        var stylesheet = XDocument.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("AddressProvider.CobraAddressProvider.ViewModels.CobraToContactList.xsl"));
        var compiledStylesheet = new XslCompiledTransform();
        compiledStylesheet.SafeLoadWithEmbeddedImportFiles(stylesheet.CreateReader());

        // GetXml gives the DataSet's contents as XML, which is the input the stylesheet
        // transforms.
        var xTransform = XDocument.Parse(ds.GetXml());
        using (var memoryStream = new MemoryStream())
        {
          var encoding = new UTF8Encoding();
          var writer = new XmlTextWriter(memoryStream, encoding);

          compiledStylesheet.Transform(xTransform.CreateReader(), writer);

          // Rewinds the stream that the transform just wrote, so deserialization reads from the
          // start.
          memoryStream.Position = 0;

          var contactList = XmlHelper.DeserializeNotStrict<ContactList>(memoryStream);
          provider.RaiseSearchResult(contactList.ContactItems);
        }
      }
      catch (Exception exception)
      {
        // Records both the chained messages and the full stack trace before a generic error is
        // shown to the user.
        Trace.TraceError(exception.ToMessageStack());
        Trace.TraceError(exception.ToFullStackTrace());

        provider.RaiseError(Resource.ErrorSearch);
      }
      finally
      {
        // Runs on success, on an error and on the early exit from the unknown-mode branch alike,
        // so canSearch is restored through EndSearchEvent.
        provider.RaiseEndSearch();
      }
    }

    /// <summary>
    /// Fills listBoxItems with one entry per database column. The list is left empty when the
    /// provider is not available.
    /// </summary>
    public void SetListItem()
    {
      listBoxItems.Clear();

      if (IsAvailable)
      {
        var transTable = new Translator();

        // Sets the connection string here too, because the list can be read before any Search has
        // set it.
        cobraCommand.ConnectionString = provider.ConnString;
        foreach (var columnName in cobraCommand.GetColumns().Select(transTable.TranslateToUsername))
        {
          // Übernehmen vom Key...
          var key = s_resourceLookup.GetStringOrNull(columnName);

          // wenn der Key NULL ist dann nimmt man den Wert...
          if (string.IsNullOrEmpty(key))
          {
            // With no localized resource, the translated column name itself becomes the label. For
            // example, an unmapped column "FOO" shows as "FOO".
            key = columnName;
          }

          // add to list...
          listBoxItems.Add(new Tuple<string, string>(columnName, key));
        }
      }
    }
  }
}
