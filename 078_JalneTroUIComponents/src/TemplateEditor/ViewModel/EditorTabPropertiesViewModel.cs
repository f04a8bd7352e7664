/*
 * Holds the editable properties of a template shown in a template editor tab, as a bindable view
 * model built on ChangeViewModel. The constructor registers the tag, language and localized-text
 * collections with TrackCollection, and checking or unchecking items in them re-raises
 * notifications for the properties computed from them, such as HasSelectedTags and
 * SelectedLanguages. Several setters also raise notifications for computed flags, such as
 * CanManageRelations, CanSetClientVisibility and CanManageDocumentStaleOptions, which derive from
 * IsSubDocument, IsPublished and MetaTemplate. MetaTemplate must be set before those flags are
 * read, and MetaTemplateConfigurationViewModel accepts only one assignment. Static lists pair
 * publish priorities and client visibility values with resource strings for combo box entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.Controls.Helper;
using JalneTro.DocumentEngine.Documents;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.TemplateEditor.ViewModel.MetaTemplateConfiguration;
namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
  public class EditorTabPropertiesViewModel : ChangeViewModel
  {
    private Guid id = System.Guid.Empty;
    private Guid templateId = System.Guid.Empty;
    /// <summary>
    /// Category, Information and Label start with these literal texts until a caller replaces them
    /// through the setters.
    /// </summary>
    private string category = "Design Time";
    private string information = "Template Information";
    private string label = "Template Label";
    /// <summary>
    /// Static and shared by every instance; the int key is the value stored in PublishPriority, so
    /// 0, 1 and 2 stand for the low, medium and high entries.
    /// </summary>
    private static readonly IEnumerable<KeyValuePair<int, string>> publishPriorities = (IEnumerable<KeyValuePair<int, string>>) new List<KeyValuePair<int, string>>()
    {
      new KeyValuePair<int, string>(0, JalneTro.Core.Resources.ComboboxEntryPriorityLow),
      new KeyValuePair<int, string>(1, JalneTro.Core.Resources.ComboboxEntryPriorityMedium),
      new KeyValuePair<int, string>(2, JalneTro.Core.Resources.ComboboxEntryPriorityHigh)
    };
    private TemplateState state;
    private IMetaTemplateConfigurationViewModel _metaTemplateConfigurationViewModel;
    private IEnumerable<TagItem> selectedTags;
    private ItemObservableCollection<CheckedItem<TagItem>> availableTags;
    private List<SimpleTemplateViewModel> possibleBaseTemplates;
    private SimpleTemplateViewModel selectedBaseTemplate;
    private string type;
    private bool isSubDocument;
    private bool isSubDocumentChooserEnabled;
    private bool _canSetClientVisibility;
    private WebClientVisibility _webClientVisibility;
    private WindowsClientVisibility _windowsClientVisibility;
    private bool hasPossibleBaseTemplates;
    private bool hasSelectedTags;
    private bool hasTags;
    private IMetaTemplate metaTemplate;
    private System.Windows.Media.Imaging.BitmapSource previewImage;
    private DateTime? publishEnd;
    private DateTime? publishStart;
    private EditorTabPropertiesViewModel.LocalizedText defaultName;
    private bool isPublished;
    private string isPublishedChangedBy;
    private DateTime? isPublishedChangedOn;
    private bool isDraft;
    private string isDraftChangedBy;
    private DateTime? isDraftChangedOn;
    private int? publishPriority;
    /// <summary>
    /// Starts as a new instance rather than null, so LabelOrDefaultLabel can read
    /// ChangeInfo.Created before any ChangeInfo is assigned.
    /// </summary>
    private ChangeInfo changeInfo = new ChangeInfo();
    private Tuple<string, byte[], BlobTypeEnum> documentDataFromChange;
    private string contentType;
    private System.Windows.Media.Imaging.BitmapSource previewImageChange;

    public EditorTabPropertiesViewModel()
    {
      // The collection is passed through TrackCollection and then assigned through the
      // AvailableTags setter, which raises its own change notification.
      this.AvailableTags = this.TrackCollection<ItemObservableCollection<CheckedItem<TagItem>>>(new ItemObservableCollection<CheckedItem<TagItem>>());
      // SelectedTags and HasSelectedTags are recomputed from IsChecked on every read, so a bound
      // view only refreshes when an item's property change is forwarded here as a change of both
      // names.
      this.AvailableTags.ItemPropertyChanged += (sender, args) =>
      {
        this.RaisePropertyChanged("HasSelectedTags");
        this.RaisePropertyChanged("SelectedTags");
      };
      this.DocumentLanguages = this.TrackCollection<ItemObservableCollection<CheckedItem<CultureInfoNamed>>>(new ItemObservableCollection<CheckedItem<CultureInfoNamed>>());
      this.DocumentLanguages.ItemPropertyChanged += (sender, args) =>
      {
        this.RaisePropertyChanged("HasSelectedLanguages");
        this.RaisePropertyChanged("SelectedLanguages");
        // The validator yields the text "False" when no language is checked and an empty string
        // otherwise, and it is recorded under the HasSelectedLanguages key. For example,
        // unchecking the last checked language produces "False".
        this.Validate<bool>(this.HasSelectedLanguages, val =>
        {
          if (!val)
            return false.ToString();
          return "";
        }, "HasSelectedLanguages");
      };
      this.LocalizedTexts = this.TrackCollection<ItemObservableCollection<EditorTabPropertiesViewModel.LocalizedText>>(new ItemObservableCollection<EditorTabPropertiesViewModel.LocalizedText>());
      // Only these three states are offered for selection, whatever other values TemplateState may
      // have.
      this.SelectableTemplateStates = new List<TemplateState>()
      {
        TemplateState.InProgress,
        TemplateState.ReadyForExamination,
        TemplateState.Released
      };
      // These property names are passed to the base class's Untrack right after the tracked
      // collections are set up.
      this.Untrack("PreviewImageAsByteFromChange");
      this.Untrack("IsPublished");
      this.Untrack("IsPublishedChangedOn");
      this.Untrack("IsPublishedChangedBy");
      this.Untrack("IsDraft");
      this.Untrack("IsDraftChangedOn");
      this.Untrack("IsDraftChangedBy");
      this.Untrack("SelectedLocalizedText");
      this.Untrack("CanManageDocumentStaleOptions");
      // OpenBaseTemplateCommand is assigned through a public setter after construction, so it can
      // still be null when the base template changes; the null check makes the reaction do nothing
      // in that case.
      this.React("SelectedBaseTemplate", () =>
      {
        DelegateCommand<object> openBaseTemplateCommand = this.OpenBaseTemplateCommand;
        if (openBaseTemplateCommand == null)
          return;
        openBaseTemplateCommand.RaiseCanExecuteChanged();
      });
    }

    public EditorTabPropertiesViewModel.LocalizedText DefaultName
    {
      get
      {
        return this.defaultName;
      }
      set
      {
        this.RaisePropertyChanged<EditorTabPropertiesViewModel.LocalizedText>(ref this.defaultName, value, "DefaultName", null);
      }
    }

    public string Category
    {
      get
      {
        return this.category;
      }
      set
      {
        this.RaisePropertyChanged<string>(ref this.category, value, "Category", null);
      }
    }

    public Guid Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.RaisePropertyChanged<Guid>(ref this.id, value, "Id", null);
      }
    }

    public Guid TemplateId
    {
      get
      {
        return this.templateId;
      }
      set
      {
        this.RaisePropertyChanged<Guid>(ref this.templateId, value, "TemplateId", null);
      }
    }

    /// <summary>
    /// The getter rebuilds the pair from TemplateId and Id on each read. The setter assigns Id and
    /// then TemplateId, each raising its own notification, before announcing CombinedIds.
    /// </summary>
    public TemplateIds CombinedIds
    {
      get
      {
        return TemplateIds.Create(this.TemplateId, this.Id);
      }
      set
      {
        // Reads .Value from both parts of the incoming value, so both parts must hold a value.
        this.Id = value.InternalTemplateId.Value;
        this.TemplateId = value.TemplateId.Value;
        this.RaisePropertyChanged("CombinedIds");
      }
    }

    public string Information
    {
      get
      {
        return this.information;
      }
      set
      {
        this.RaisePropertyChanged<string>(ref this.information, value, "Information", null);
      }
    }

    public string Label
    {
      get
      {
        return this.label;
      }
      set
      {
        this.RaisePropertyChanged<string>(ref this.label, value, "Label", null);
        // LabelOrDefaultLabel depends on the label, so it is re-announced whenever Label is set.
        this.RaisePropertyChanged("LabelOrDefaultLabel");
      }
    }

    public string LabelOrDefaultLabel
    {
      get
      {
        // A label that is null, empty or only whitespace falls back to the resource pattern
        // formatted with ChangeInfo.Created. For example, a label of "  " shows the creation date
        // through that pattern.
        if (!string.IsNullOrWhiteSpace(this.label))
          return this.label;
        return string.Format(Resource.VersionHistory_NoLabelDatePattern, this.ChangeInfo.Created);
      }
    }

    public bool IsPublished
    {
      get
      {
        return this.isPublished;
      }
      set
      {
        this.RaisePropertyChanged<bool>(ref this.isPublished, value, "IsPublished", null);
        // CanManageDocumentStaleOptions reads IsPublished, so its binding is refreshed here.
        this.RaisePropertyChanged("CanManageDocumentStaleOptions");
      }
    }

    public bool IsDraft
    {
      get
      {
        return this.isDraft;
      }
      set
      {
        this.RaisePropertyChanged<bool>(ref this.isDraft, value, "IsDraft", null);
      }
    }

    public TemplateState State
    {
      get
      {
        return this.state;
      }
      set
      {
        this.RaisePropertyChanged<TemplateState>(ref this.state, value, "State", null);
      }
    }

    public IMetaTemplateConfigurationViewModel MetaTemplateConfigurationViewModel
    {
      get
      {
        return this._metaTemplateConfigurationViewModel;
      }
      set
      {
        // A second assignment throws, even if it passes the same instance, so the inner handler is
        // attached exactly once.
        if (this._metaTemplateConfigurationViewModel != null)
          throw new InvalidOperationException("Cannot set MetaTemplateConfigurationViewModel twice.");
        this._metaTemplateConfigurationViewModel = value;
        // Every property change inside the configuration view model is forwarded as a change of
        // this property, so bindings on the whole object re-evaluate.
        this._metaTemplateConfigurationViewModel.PropertyChanged += (sender, e) => this.RaisePropertyChanged("MetaTemplateConfigurationViewModel");
      }
    }

    public ItemObservableCollection<EditorTabPropertiesViewModel.LocalizedText> LocalizedTexts { get; }

    public EditorTabPropertiesViewModel.LocalizedText SelectedLocalizedText { get; set; }

    public ItemObservableCollection<CheckedItem<CultureInfoNamed>> DocumentLanguages { get; }

    public ItemObservableCollection<CheckedItem<TagItem>> AvailableTags
    {
      get
      {
        return this.availableTags;
      }
      set
      {
        this.RaisePropertyChanged<ItemObservableCollection<CheckedItem<TagItem>>>(ref this.availableTags, value, "AvailableTags", null);
      }
    }

    public IEnumerable<TagItem> SelectedTags
    {
      get
      {
        // The getter always rebuilds the selection from the checked items and overwrites the
        // field. A value passed to the setter is therefore visible only until the next read. The
        // returned sequence is a deferred query that reflects the check states at the time it is
        // enumerated.
        this.selectedTags = this.availableTags.Where<CheckedItem<TagItem>>(i => i.IsChecked).Select<CheckedItem<TagItem>, TagItem>(i => i.Item);
        return this.selectedTags;
      }
      set
      {
        this.RaisePropertyChanged<IEnumerable<TagItem>>(ref this.selectedTags, value, "SelectedTags", null);
      }
    }

    public IEnumerable<TemplateState> SelectableTemplateStates { get; set; }

    public bool HasSelectedTags
    {
      get
      {
        // Computed from the check states on each read; the setter only stores the value and
        // notifies, and never changes this result.
        return this.AvailableTags.Any<CheckedItem<TagItem>>(tag => tag.IsChecked);
      }
      set
      {
        this.RaisePropertyChanged<bool>(ref this.hasSelectedTags, value, "HasSelectedTags", null);
      }
    }

    public bool HasTags
    {
      get
      {
        // True when at least one tag exists, checked or not. The cached field is overwritten on
        // each read, so the setter only raises a notification.
        this.hasTags = this.AvailableTags.Any<CheckedItem<TagItem>>();
        return this.hasTags;
      }
      set
      {
        this.RaisePropertyChanged<bool>(ref this.hasTags, value, "HasTags", null);
      }
    }

    public bool HasPossibleBaseTemplates
    {
      get
      {
        // Entries whose Id is Guid.Empty do not count, so a list holding only an empty-Id entry
        // yields false. PossibleBaseTemplates must be assigned before this is read, because Any on
        // a null list throws.
        return this.PossibleBaseTemplates.Any<SimpleTemplateViewModel>(x => x.Id != System.Guid.Empty);
      }
      set
      {
        this.RaisePropertyChanged<bool>(ref this.hasPossibleBaseTemplates, value, "HasPossibleBaseTemplates", null);
      }
    }

    public bool HasSelectedLanguages
    {
      get
      {
        return this.DocumentLanguages.Any<CheckedItem<CultureInfoNamed>>(tag => tag.IsChecked);
      }
    }

    public string SelectedLanguages
    {
      get
      {
        // Joins the extended display names of the checked languages with ", " in collection order.
        // Two checked languages A and B give "A, B", and none checked gives an empty string.
        IEnumerable<string> names = this.DocumentLanguages.Where<CheckedItem<CultureInfoNamed>>(x => x.IsChecked).Select<CheckedItem<CultureInfoNamed>, CultureInfoNamed>(x => x.Item).Select<CultureInfoNamed, string>(x => x.DisplayNameExtended);
        return string.Join(", ", names);
      }
    }

    public List<SimpleTemplateViewModel> PossibleBaseTemplates
    {
      get
      {
        return this.possibleBaseTemplates;
      }
      set
      {
        this.RaisePropertyChanged<List<SimpleTemplateViewModel>>(ref this.possibleBaseTemplates, value, "PossibleBaseTemplates", null);
      }
    }

    public SimpleTemplateViewModel SelectedBaseTemplate
    {
      get
      {
        return this.selectedBaseTemplate;
      }
      set
      {
        this.RaisePropertyChanged<SimpleTemplateViewModel>(ref this.selectedBaseTemplate, value, "SelectedBaseTemplate", null);
      }
    }

    public string Type
    {
      get
      {
        return this.type;
      }
      set
      {
        this.RaisePropertyChanged<string>(ref this.type, value, "Type", null);
      }
    }

    public string ContentType
    {
      get
      {
        return this.contentType;
      }
      set
      {
        this.RaisePropertyChanged<string>(ref this.contentType, value, "ContentType", null);
      }
    }

    public bool IsSubDocumentChooserEnabled
    {
      get
      {
        return this.isSubDocumentChooserEnabled;
      }
      set
      {
        this.RaisePropertyChanged<bool>(ref this.isSubDocumentChooserEnabled, value, "IsSubDocumentChooserEnabled", null);
      }
    }

    public bool IsSubDocument
    {
      get
      {
        return this.isSubDocument;
      }
      set
      {
        this.RaisePropertyChanged<bool>(ref this.isSubDocument, value, "IsSubDocument", null);
        // Four computed properties read IsSubDocument, so each is re-announced here; their getters
        // hold no state of their own.
        this.RaisePropertyChanged("IsSubDocumentChooserEnabled");
        this.RaisePropertyChanged("CanManageRelations");
        this.RaisePropertyChanged("CanSetClientVisibility");
        this.RaisePropertyChanged("CanManageDocumentStaleOptions");
      }
    }

    public bool CanSetClientVisibility
    {
      get
      {
        // True only when the meta template allows use by the user and the template is not a
        // sub-document. MetaTemplate must be set first, because it is dereferenced without a null
        // check.
        if (!this.MetaTemplate.CanBeUsedByUser)
          return false;
        return !this.IsSubDocument;
      }
    }

    public WebClientVisibility WebClientVisibility
    {
      get
      {
        return this._webClientVisibility;
      }
      set
      {
        this.RaisePropertyChanged<WebClientVisibility>(ref this._webClientVisibility, value, "WebClientVisibility", null);
      }
    }

    public WindowsClientVisibility WindowsClientVisibility
    {
      get
      {
        return this._windowsClientVisibility;
      }
      set
      {
        this.RaisePropertyChanged<WindowsClientVisibility>(ref this._windowsClientVisibility, value, "WindowsClientVisibility", null);
      }
    }

    public bool CanManageRelations
    {
      get
      {
        // Same pattern as CanSetClientVisibility, gated on CanMergeSubDocument: a sub-document
        // never manages relations, and MetaTemplate must not be null.
        if (!this.MetaTemplate.CanMergeSubDocument)
          return false;
        return !this.IsSubDocument;
      }
    }

    public bool CanManageDocumentStaleOptions
    {
      get
      {
        // True only for a published template that is not a sub-document. Both the IsSubDocument
        // and the IsPublished setters notify this property.
        if (this.IsSubDocument || !this.IsPublished)
          return false;
        return true;
      }
    }

    public IMetaTemplate MetaTemplate
    {
      get
      {
        return this.metaTemplate;
      }
      set
      {
        this.RaisePropertyChanged<IMetaTemplate>(ref this.metaTemplate, value, "MetaTemplate", null);
      }
    }

    public DelegateCommand<object> OpenBaseTemplateCommand { get; set; }

    public System.Windows.Media.Imaging.BitmapSource PreviewImage
    {
      get
      {
        return this.previewImage;
      }
      set
      {
        this.RaisePropertyChanged<System.Windows.Media.Imaging.BitmapSource>(ref this.previewImage, value, "PreviewImage", null);
      }
    }

    public DateTime? PublishStart
    {
      get
      {
        return this.publishStart;
      }
      set
      {
        this.RaisePropertyChanged<DateTime?>(ref this.publishStart, value, "PublishStart", null);
      }
    }

    /// <summary>
    /// Returns the shared static list, so every instance offers the same three priority entries.
    /// </summary>
    public static IEnumerable<KeyValuePair<int, string>> PublishPriorities
    {
      get
      {
        return EditorTabPropertiesViewModel.publishPriorities;
      }
    }

    public int? PublishPriority
    {
      get
      {
        return this.publishPriority;
      }
      set
      {
        this.RaisePropertyChanged<int?>(ref this.publishPriority, value, "PublishPriority", null);
      }
    }

    public DateTime? PublishEnd
    {
      get
      {
        return this.publishEnd;
      }
      set
      {
        this.RaisePropertyChanged<DateTime?>(ref this.publishEnd, value, "PublishEnd", null);
      }
    }

    public ChangeInfo ChangeInfo
    {
      get
      {
        return this.changeInfo;
      }
      set
      {
        this.RaisePropertyChanged<ChangeInfo>(ref this.changeInfo, value, "ChangeInfo", null);
      }
    }

    public string IsPublishedChangedBy
    {
      get
      {
        return this.isPublishedChangedBy;
      }
      set
      {
        this.RaisePropertyChanged<string>(ref this.isPublishedChangedBy, value, "IsPublishedChangedBy", null);
      }
    }

    public DateTime? IsPublishedChangedOn
    {
      get
      {
        return this.isPublishedChangedOn;
      }
      set
      {
        this.RaisePropertyChanged<DateTime?>(ref this.isPublishedChangedOn, value, "IsPublishedChangedOn", null);
      }
    }

    public string IsDraftChangedBy
    {
      get
      {
        return this.isDraftChangedBy;
      }
      set
      {
        this.RaisePropertyChanged<string>(ref this.isDraftChangedBy, value, "IsDraftChangedBy", null);
      }
    }

    public DateTime? IsDraftChangedOn
    {
      get
      {
        return this.isDraftChangedOn;
      }
      set
      {
        this.RaisePropertyChanged<DateTime?>(ref this.isDraftChangedOn, value, "IsDraftChangedOn", null);
      }
    }

    public byte[] PreviewImageAsByteFromChange { get; set; }

    /// <summary>
    /// A new preview that is not saved yet.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapSource PreviewImageChange
    {
      get
      {
        return this.previewImageChange;
      }
      set
      {
        this.RaisePropertyChanged<System.Windows.Media.Imaging.BitmapSource>(ref this.previewImageChange, value, "PreviewImageChange", null);
      }
    }

    /// <summary>
    /// The preview as PNG bytes; setting image file bytes shows them as the preview and keeps them
    /// as a change to save.
    /// </summary>
    public byte[] PreviewImageAsByte
    {
      get
      {
        // Yields null when there is no preview; otherwise the image is encoded to bytes on each
        // read.
        return this.PreviewImage?.GetAsByteArray();
      }
      set
      {
        // The bytes are decoded by BitmapFrame.Create, and the same frame becomes both the shown
        // preview and the pending change, so each setter raises its own notification. A null array
        // makes the MemoryStream constructor throw.
        this.PreviewImageChange = this.PreviewImage = System.Windows.Media.Imaging.BitmapFrame.Create(new System.IO.MemoryStream(value));
      }
    }

    public System.Collections.ObjectModel.ObservableCollection<EditorTabTestCaseViewModel<BrowserDocumentFunctionViewModel>> TestCases { get; } = new System.Collections.ObjectModel.ObservableCollection<EditorTabTestCaseViewModel<BrowserDocumentFunctionViewModel>>();

    public object CurrentTestCase { get; set; }

    public int Version { get; set; }

    public int Revision { get; set; }

    public Guid? XlfId { get; set; }

    public Tuple<string, byte[], BlobTypeEnum> DocumentDataFromChange
    {
      get
      {
        return this.documentDataFromChange;
      }
      set
      {
        this.RaisePropertyChanged<Tuple<string, byte[], BlobTypeEnum>>(ref this.documentDataFromChange, value, "DocumentDataFromChange", null);
      }
    }

    /// <summary>
    /// The web client offers two visibility choices; the Windows list below adds a third,
    /// ConnectPickerOnly.
    /// </summary>
    public static IEnumerable<KeyValuePair<WebClientVisibility, string>> WebClientVisibilities { get; } = (IEnumerable<KeyValuePair<WebClientVisibility, string>>) new List<KeyValuePair<WebClientVisibility, string>>()
    {
      new KeyValuePair<WebClientVisibility, string>(WebClientVisibility.Always, JalneTro.Core.Resources.ComboboxEntryWebClientVisibilityAlways),
      new KeyValuePair<WebClientVisibility, string>(WebClientVisibility.Never, JalneTro.Core.Resources.ComboboxEntryWebClientVisibilityNever)
    };

    public static IEnumerable<KeyValuePair<WindowsClientVisibility, string>> WindowsClientVisibilities { get; } = (IEnumerable<KeyValuePair<WindowsClientVisibility, string>>) new List<KeyValuePair<WindowsClientVisibility, string>>()
    {
      new KeyValuePair<WindowsClientVisibility, string>(WindowsClientVisibility.Always, JalneTro.Core.Resources.ComboboxEntryWindowsClientVisibilityAlways),
      new KeyValuePair<WindowsClientVisibility, string>(WindowsClientVisibility.Never, JalneTro.Core.Resources.ComboboxEntryWindowsClientVisibilityNever),
      new KeyValuePair<WindowsClientVisibility, string>(WindowsClientVisibility.ConnectPickerOnly, JalneTro.Core.Resources.ComboboxEntryWindowsClientVisibilityConnectPickerOnly)
    };

    /// <summary>
    /// One language's name and description for the template; DefaultName and SelectedLocalizedText
    /// hold instances of this type.
    /// </summary>
    public class LocalizedText : ChangeViewModel
    {
      private string _description;
      private string _name;

      /// <summary>
      /// Name and Description are set through their setters, so change notifications are raised
      /// during construction as well.
      /// </summary>
      public LocalizedText(LanguageItem language, string name, string description)
      {
        this.Language = language;
        this.Name = name;
        this.Description = description;
      }

      /// <summary>
      /// Fixed at construction; Lcid reads Language.Culture, so Language must not be null when Lcid
      /// is read.
      /// </summary>
      public LanguageItem Language { get; }

      public int Lcid
      {
        get
        {
          // The numeric locale id of the language's culture.
          return this.Language.Culture.LCID;
        }
      }

      public string Description
      {
        get
        {
          return this._description;
        }
        set
        {
          this.RaisePropertyChanged<string>(ref this._description, value, "Description", null);
        }
      }

      public string Name
      {
        get
        {
          return this._name;
        }
        set
        {
          this.RaisePropertyChanged<string>(ref this._name, value, "Name", null);
        }
      }
    }
  }
}
