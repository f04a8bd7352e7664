/*
 * Reads the add-in's custom XML part from a Word document, PowerPoint presentation or Excel
 * workbook, turns it into DataBindingNode items for a binding pane, and inserts a chosen node into
 * the host. The Workbook, Presentation and Document setters, Search and RefreshDataBindingNodes
 * all rebuild Nodes through AddNodesFrom. AddNodesFrom takes the groups under the XML root and has
 * ListChildren walk each one recursively, filtering by search text and building folders from
 * dotted names. InsertControl looks up the part in the order document, presentation, workbook,
 * then inserts a shape, a user-defined function, or Word text, pictures, bookmarks, toolboxes or
 * mapped content controls. InsertControlRtf and InsertControlTxt write "{Id}" placeholders into
 * mail editors instead.
 */
namespace JalneTro.AddIn.Shared.Binding
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Media.Imaging;
	using System.Xml.Linq;
	using NetOffice.OfficeApi;
	using Microsoft.Practices.Prism.ViewModel;
	using NetOffice.OfficeApi.Enums;
	using NetOffice.WordApi;
	using NetOffice.WordApi.Enums;
	using JalneTro.Core.Helper;
	using JalneTro.Shared.Helper;
	using JalneTro.Controls.Helper;
	using JalneTro.UI.Components.Infrastructure;
	using JalneTro.AddIn.Shared.Mail;

	public class DataBindingPaneViewModel : NotificationObject, INotifyPropertyChanged
	{
		/// <summary>
		/// Raised only when InsertToolbox returns without throwing in InsertControl.
		/// </summary>
		public event EventHandler AfterToolboxInserted;

		private Workbook workbook;
		private Presentation presentation;
		private Document document;
		private ObservableCollection<DataBindingNode> nodes;
		private string currentSearch;
		/// <summary>
		/// Attribute read in ListChildren to label the children of a Combobox node.
		/// </summary>
		private readonly XName displayTextAttrName = (XName)"displayText";

		public event PropertyChangedEventHandler PropertyChanged;

		public DataBindingPaneViewModel()
		{
			// CanSearch returns true, so the command is always enabled.
			this.SearchCommand = new DelegateCommand<string>(this.Search, this.CanSearch);
		}

		/// <summary>
		/// Gets or sets the current workbook.
		/// </summary>
		/// <value>The selected workbook.</value>
		public Workbook Workbook
		{
			get { return this.workbook; }
			// SetWorkbook ignores null, so assigning null keeps the previous workbook.
			set { this.SetWorkbook(value); }
		}

		/// <summary>
		/// Gets or sets the current presentation.
		/// </summary>
		/// <value>The selected presentation.</value>
		public Presentation Presentation
		{
			get { return this.presentation; }
			set { this.SetPresentation(value); }
		}

		/// <summary>
		/// Gets or sets the current document.
		/// </summary>
		/// <value>The selected Document.</value>
		public Document Document
		{
			get { return this.document; }
			set { this.SetDocument(value); }
		}

		/// <summary>
		/// Gets or sets the top most nodes.
		/// </summary>
		/// <value>
		/// The top most nodes.
		/// </value>
		public ObservableCollection<DataBindingNode> Nodes
		{
			get
			{
				return this.nodes;
			}
			set
			{
				// NodeItemsCount is derived from Nodes, so both notifications are raised.
				this.nodes = value;
				this.OnPropertyChanged("Nodes");
				this.OnPropertyChanged("NodeItemsCount");
			}
		}

		/// <summary>
		/// Gets the count of displayed nodes
		/// </summary>
		public int NodeItemsCount
		{
			get
			{
				// With no search text the count is always 1, whatever Nodes holds; otherwise it
				// counts every node in the list that is not a group root.
				if (string.IsNullOrWhiteSpace(this.CurrentSearch))
				{
					return 1;
				}

				return this.Nodes.Count(item => !item.IsGroupRoot);
			}
		}

		/// <summary>
		/// Gets or sets RichtEditorControl
		/// </summary>
		public RichTextEditorPane RichTextEditor { get; set; }

		/// <summary>
		/// Gets or sets TextEditorControl
		/// </summary>
		public TextEditorPane TextEditor { get; set; }

		/// <summary>
		/// Sets the presentation.
		/// </summary>
		/// <param name="pres">The pres.</param>
		public void SetPresentation(Presentation pres)
		{
			// A null host is ignored, and when the host has no part the previous Nodes stay as
			// they are.
			if (pres == null)
			{
				return;
			}

			// The other host fields are not cleared, but InsertControl checks document before
			// presentation.
			this.presentation = pres;

			var part = this.presentation.GetJalneTroCustomXmlPart();
			if (part != null)
			{
				this.AddNodesFrom(part, string.Empty);
			}
		}

		/// <summary>
		/// Sets the document.
		/// </summary>
		/// <param name="doc">The doc.</param>
		public void SetDocument(Document doc)
		{
			if (doc == null)
			{
				return;
			}

			this.document = doc;

			var part = this.document.GetJalneTroCustomXmlPart();
			if (part != null)
			{
				this.AddNodesFrom(part, string.Empty);
			}
		}

		/// <summary>
		/// Sets the workbook.
		/// </summary>
		/// <param name="wb">The wb.</param>
		public void SetWorkbook(Workbook wb)
		{
			if (wb == null)
			{
				return;
			}

			this.workbook = wb;

			var part = this.workbook.GetJalneTroCustomXmlPart();
			if (part != null)
			{
				this.AddNodesFrom(part, string.Empty);
			}
		}

		public string CurrentSearch
		{
			get { return this.currentSearch; }
			set
			{
				// SearchIcon depends on CurrentSearch, so it is re-notified here.
				this.currentSearch = value;
				this.OnPropertyChanged("CurrentSearch");
				this.OnPropertyChanged("SearchIcon");
			}
		}

		/// <summary>
		/// Gets the info icon.
		/// </summary>
		/// <value>
		/// The info icon.
		/// </value>
		public BitmapImage InfoIcon
		{
			get { return Resource.Info.ToBitmapImage(); }
		}

		/// <summary>
		/// Gets the search icon.
		/// </summary>
		/// <value>
		/// The search icon.
		/// </value>
		public BitmapImage SearchIcon
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(this.CurrentSearch))
				{
					return Resource.Clear.ToBitmapImage();
				}

				return Resource.Search.ToBitmapImage();
			}
		}

		public DelegateCommand<string> SearchCommand { get; set; }
		private bool CanSearch(string searchText)
		{
			return true;
		}

		private void Search(string searchText)
		{
			// Assigns the field directly, so no CurrentSearch or SearchIcon notification is raised
			// here.
			this.currentSearch = searchText;

			CustomXmlPart part = null;

			// Only a Word document is searched; with only a presentation or workbook set, the call
			// returns without rebuilding.
			if (this.Document != null)
			{
				part = this.Document.GetJalneTroCustomXmlPart();
			}

			if (part == null)
			{
				return;
			}

			this.AddNodesFrom(part, searchText);
		}

		public void OnPropertyChanged(string property)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		/// <summary>
		/// Adds the nodes from.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <param name="searchText">The current search.</param>
		private void AddNodesFrom(CustomXmlPart part, string searchText)
		{
			// Expected layout: root, then its first child element, then that child's first child,
			// whose children become the top-level groups. If any level is missing, Nodes is left
			// unchanged.
			var xPart = XDocument.Parse(part.OfficeCustomXmlPart.XML);
			if (xPart.Root == null)
			{
				return;
			}

			var findNode = xPart.Root.Elements().FirstOrDefault();
			if (findNode == null)
			{
				return;
			}

			var rootNode = findNode.Elements().FirstOrDefault();
			if (rootNode == null)
			{
				return;
			}

			// The property setter replaces the list and notifies at once. The counts are notified
			// again below because adding items does not notify NodeItemsCount.
			this.Nodes = new ObservableCollection<DataBindingNode>();
			foreach (var elem in rootNode.Elements())
			{
				// IsOutlook marks nodes built while a rich-text mail editor is attached.
				var node = new DataBindingNode(elem) { NodeType = "Group", IsOutlook = this.RichTextEditor != null };
				this.Nodes.Add(node);
				this.ListChildren(node, elem, searchText);
				// Initialize runs only after ListChildren has filled this group's children.
				node.Initialize();
			}

			this.OnPropertyChanged("Nodes");
			this.OnPropertyChanged("NodeItemsCount");

			// if searching for a string, show expanded node and the nearest parent
			if (!string.IsNullOrEmpty(searchText))
			{
				// Nodes is a flat list that also holds every descendant added by ListChildren, so
				// this expands matching folders and groups at every depth.
				foreach (var node in this.Nodes.Where(t => t.IsFolder || t.IsGroupRoot || t.IsNodeGroup))
				{
					node.IsExpanded = true;
				}
			}
		}

		public void RefreshDataBindingNodes()
		{
			// Like Search, a refresh reads only the Word document.
			if (this.document == null)
			{
				return;
			}

			var part = this.document.GetJalneTroCustomXmlPart();
			if (part != null)
			{
				this.AddNodesFrom(part, string.Empty);
			}
		}

		private void ListChildren(DataBindingNode dataNode, XElement node, string searchText)
		{
			try
			{
				// Children are sorted by their id attribute as a string; elements without an id
				// sort first because the missing value is null.
				var childNodes = node.Elements().OrderBy(x => (string)x.Attribute(XName.Get("id")));
				foreach (var innerNode in childNodes)
				{
					var innerDataNode = new DataBindingNode(innerNode) { IsOutlook = this.RichTextEditor != null };
					// Case-insensitive substring match; an empty search matches every node. A
					// non-matching node is not added, but its children are still visited below
					// with it as their parent.
					if (innerDataNode.DisplayText.ToLower().Contains(searchText.ToLower()))
					{
						if (innerDataNode.ProposedType != null)
						{
							// A node with child elements that is neither a Bookmark nor a Combobox
							// becomes "Folder"; otherwise it takes its proposed type's title.
							// Nodes without a proposed type use the element name.
							innerDataNode.NodeType = innerNode.HasElements && innerNode.Name.LocalName != "Bookmark" && innerDataNode.ProposedType.Title != ControlTypes.Combobox.Title ? "Folder" : innerDataNode.ProposedType.Title;
						}
						else
						{
							innerDataNode.NodeType = innerNode.Name.LocalName;
						}

						// The parent's prefix is stripped. For example, parent "Customer" and
						// child "Customer.Address.Street" give "Address.Street".
						var displayText = innerDataNode.DisplayText.StartsWith(dataNode.DisplayText + ".") ? innerDataNode.DisplayText.Substring(dataNode.DisplayText.Length + 1) : innerDataNode.DisplayText;

						// Children of a Combobox node show their displayText attribute instead,
						// when it exists.
						if (dataNode.ProposedType != null && dataNode.ProposedType.Title == ControlTypes.Combobox.Title)
						{
							var displayTextAttr = innerNode.Attribute(this.displayTextAttrName);
							if (displayTextAttr != null)
							{
								displayText = displayTextAttr.Value;
							}
						}

						// For a dotted name, each segment but the last becomes a folder.
						// "Address.Street" finds or creates a folder "Address" under the parent
						// and shows the node as "Street".
						if (displayText.Contains("."))
						{
							DataBindingNode nd = dataNode;

							const string Seperator = ".";
							String[] path = displayText.Split(new[] { Seperator }, StringSplitOptions.None);
							for (var i = 0; i < path.Length - 1; i++)
							{
								var folder = path[i];

								// Folders are matched by DisplayText among direct children only,
								// so siblings that share a prefix reuse one folder.
								var tempnd = nd.Nodes.FirstOrDefault(t => t.DisplayText == folder);
								if (tempnd != null)
								{
									nd = tempnd;
								}
								else
								{
									nd.Nodes.Add(new DataBindingNode(folder) { NodeType = "Folder", IsOutlook = this.RichTextEditor != null });
									// The folder just added is fetched again to continue the walk
									// from it. It is also put in the flat list so search can
									// expand it.
									nd = nd.Nodes.FirstOrDefault(t => t.DisplayText == folder);
									this.Nodes.Add(nd);
								}
							}

							innerDataNode.DisplayText = path.LastOrDefault();
							nd?.Nodes.Add(innerDataNode);
							this.Nodes.Add(innerDataNode);
						}
						else
						{
							innerDataNode.DisplayText = displayText;
							dataNode.Nodes.Add(innerDataNode);
							this.Nodes.Add(innerDataNode);
						}
					}


					if (innerNode.HasElements)
					{
						// Bookmark elements are leaves; their children are never listed.
						if (innerNode.Name.LocalName != "Bookmark")
						{
							this.ListChildren(innerDataNode, innerNode, searchText);
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any exception ends the listing of this element's remaining children. Callers
				// higher in the recursion continue with their own siblings.
				Trace.TraceError("DataBindingPaneViewModel.ListChildren error: {0}", e);
			}
		}

		/// <summary>
		/// Inserts a control to the active document
		/// </summary>
		/// <param name="node">the data binding node</param>
		public void InsertControl(DataBindingNode node)
		{
			// This check runs before the try, so the ArgumentException reaches the caller instead
			// of the error message box.
			var type = node.ProposedType as ValueControl;
			if (type == null)
			{
				throw new ArgumentException("Can only insert nodes with value controls as proposed type.", "node");
			}

			try
			{
				CustomXmlPart part = null;

				if (this.document != null)
				{
					part = this.document.GetJalneTroCustomXmlPart();
				}
				else if (this.presentation != null)
				{
					part = this.presentation.GetJalneTroCustomXmlPart();
				}
				else if (this.workbook != null)
				{
					part = this.workbook.GetJalneTroCustomXmlPart();
				}

				if (part == null)
				{
					// Thrown inside the try, so it ends in the message box and trace below.
					throw new ArgumentNullException("Document, Presentation or Workbook must be set!");
				}

				// The node's own XPath selects its element in Office's copy of the part.
				var dataBindingNode = part.OfficeCustomXmlPart.SelectSingleNode(node.XPathToNode);

				CustomXMLNode selectedValue;
				string xPathToValue;
				NetOffice.WordApi.ContentControl cc;
				if (this.presentation != null)
				{
					// A Combobox shape shows its selectedValue attribute when present, else the
					// element text.
					if (node.NodeType == "Combobox")
					{
						var value = dataBindingNode.Attributes.FirstOrDefault(t => t.BaseName == "selectedValue");
						this.presentation.InsertShape(node.Id, node.Name, value != null ? value.Text : dataBindingNode.Text);
					}
					else
					{
						this.presentation.InsertShape(node.Id, node.Name, dataBindingNode.Text);
					}

					return;
				}

				if (this.workbook != null)
				{
					Trace.TraceInformation("Workbook-Binding for Id '{0}' (with Type '{1}') and Name '{2}' invoked", node.Id, node.NodeType, node.Name);

					// Without an Id nothing is inserted into the workbook.
					if (!string.IsNullOrWhiteSpace(node.Id))
					{
						this.workbook.InsertUserDefinedFunction(node.Id);
					}

					return;
				}

				Trace.TraceInformation("DataBindingPaneViewModel acting in Word (Workbook and presentation is null).");

				if (type is NoControl) // Picture, String or RichString
				{
					// Only these three names insert anything; any other NoControl name returns
					// without effect.
					switch (node.Name)
					{
						case "String":
							{
								this.Document.InsertText(dataBindingNode.Text);
								break;
							}

						case "RichString":
							{
								this.Document.InsertRichText(dataBindingNode.Text);
								break;
							}

						case "Picture":
							{
								// The element text must be base64; invalid input throws
								// FormatException, which the outer handler reports.
								var base64 = Convert.FromBase64String(dataBindingNode.Text);
								var image = new BitmapImage();
								var ms = new MemoryStream(base64);
								image.BeginInit();
								image.StreamSource = ms;
								image.EndInit();
								this.Document.InsertPicture(image);
								break;
							}
					}

					return;
				}

				if (type is BookmarkControl)
				{
					this.Document.InsertBookmark(node.Id, node.XPathToNode);
					return;
				}

				if (type is ToolboxControl)
				{
					try
					{
						this.Document.InsertToolbox(node.Id);

						if (this.AfterToolboxInserted != null)
						{
							this.AfterToolboxInserted(this, EventArgs.Empty);
						}

						return;
					}
					catch (Exception ex)
					{
						// After the message box, execution falls through to the content-control
						// insertion below.
						MessageBox.Show(ex.ToString());
					}
				}

				xPathToValue = node.XPathToValue;
				if (type is PictureControl)
				{
					this.Document.InsertImage(xPathToValue);
					return;
				}
				// Suffix checks are case-insensitive: a value path ending in "Email" gets an email
				// control, one ending in "URL" a hyperlink, and anything else a control of
				// type.WordType.
				if (xPathToValue.ToLower().EndsWith("email"))
				{
					cc = this.Document.InsertEmail();
				}
				else if (xPathToValue.ToLower().EndsWith("url"))
				{
					cc = this.Document.InsertHyperlink();
				}
				else
				{
					cc = this.Document.InsertControl(type.WordType);
				}

				cc.MultiLine = true;
				cc.Title = node.Id;
				// Maps the control to the value XPath in the same part, so the control and the XML
				// stay in sync.
				cc.XMLMapping.SetMapping(xPathToValue, string.Empty, part.OfficeCustomXmlPart);

				if (node.IsFormsElement)
				{
					// Forms elements get a single-space placeholder.
					NetOfficeBugfix.SetPlaceholderTextBugfix(cc, null, null, " ");
				}

				// set ReadOnly and Lock
				CustomXMLNode locked = dataBindingNode.Attributes.FirstOrDefault(x => x.NodeType == MsoCustomXMLNodeType.msoCustomXMLNodeAttribute && x.BaseName == "locked");
				// bool.Parse accepts only true/false text in any case; other values throw into the
				// outer handler.
				if (locked != null)
				{
					cc.LockContentControl = bool.Parse(locked.NodeValue);
				}

				CustomXMLNode readonly2 = dataBindingNode.Attributes.FirstOrDefault(x => x.NodeType == MsoCustomXMLNodeType.msoCustomXMLNodeAttribute && x.BaseName == "readonly");
				if (readonly2 != null)
				{
					// Both locked and readonly set the same lock flag; readonly is applied second,
					// so it wins when both exist.
					cc.LockContentControl = bool.Parse(readonly2.NodeValue);
				}
				if (type is ComboBoxControl || type is DropDownListControl)
				{
					// Maps each entry's value to its display text so the selected value can be
					// shown by its label.
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					foreach (CustomXMLNode child in dataBindingNode.ChildNodes.Where((CustomXMLNode childNode) => childNode.NodeType == MsoCustomXMLNodeType.msoCustomXMLNodeElement))
					{
						CustomXMLNode displayTextNode = child.Attributes.FirstOrDefault((CustomXMLNode x) => x.NodeType == MsoCustomXMLNodeType.msoCustomXMLNodeAttribute && x.BaseName == "displayText");
						CustomXMLNode valueNode = child.Attributes.FirstOrDefault((CustomXMLNode x) => x.NodeType == MsoCustomXMLNodeType.msoCustomXMLNodeAttribute && x.BaseName == "value");
						if (displayTextNode != null && valueNode != null)
						{
							try
							{
								// A duplicate value throws on the dictionary add before the list
								// add, and the empty catch skips that entry.
								dictionary.Add(valueNode.Text, displayTextNode.Text);
								cc.DropdownListEntries.Add(displayTextNode.Text, valueNode.Text);
							}
							catch
							{
							}
						}
					}
					selectedValue = dataBindingNode.Attributes.FirstOrDefault((CustomXMLNode x) => x.NodeType == MsoCustomXMLNodeType.msoCustomXMLNodeAttribute && x.BaseName == "selectedValue");
					if (selectedValue != null)
					{
						if (node.IsDocumentParameter)
						{
							// With entries value "2" and display text "Two", a selectedValue of
							// "2" shows "Two"; an unknown value is shown as is.
							NetOfficeBugfix.SetPlaceholderTextBugfix(cc, null, null, dictionary.ContainsKey(selectedValue.Text) ? dictionary[selectedValue.Text] : selectedValue.Text);
						}
						cc.Range.Text = (dictionary.ContainsKey(selectedValue.Text) ? dictionary[selectedValue.Text] : selectedValue.Text);
					}
				}
				if (type is DatePickerControl)
				{
					// The optional format attribute sets the date display format.
					string text = dataBindingNode.Attributes.FirstOrDefault((CustomXMLNode x) => x.NodeType == MsoCustomXMLNodeType.msoCustomXMLNodeAttribute && x.BaseName == "format")?.Text;
					if (text != null)
					{
						cc.DateDisplayFormat = text;
					}
					if (!node.IsDocumentParameter)
					{
						// Document parameters keep the default storage format; other dates are
						// stored as date values.
						cc.DateStorageFormat = WdContentControlDateStorageFormat.wdContentControlDateStorageDate;
					}
				}
			}
			catch (Exception ex2)
			{
				// Errors are shown with a generic message and traced with the control type and
				// node XPath.
				MessageBox.Show(Resource.BindingInsertErrorMessage, "JalneTro", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				Trace.TraceError("DataBindingPanel:Exception Type:{0} XPath:{1} Message:{2} Callstack:{3}", new object[]
				{
				type.WordType,
				node.XPathToNode,
				ex2.ToMessageStack(),
				ex2.ToFullStackTrace()
				});
			}
		}

		/// <summary>
		/// Inserts a RTF control to the active mail
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="node">the data binding node</param>
		public void InsertControlRtf(ValueControl type, DataBindingNode node)
		{
			// Without an attached rich-text editor and selection, the call does nothing.
			if (this.RichTextEditor == null || this.RichTextEditor.RichTextEditor == null || this.RichTextEditor.RichTextEditor.Selection == null)
			{
				return;
			}

			try
			{
				// Replaces the selection with the placeholder, so Id "Name" gives "{Name}". The
				// selection then collapses to its end so the next insert follows it.
				this.RichTextEditor.RichTextEditor.Selection.Text = "{" + node.Id + "}";
				this.RichTextEditor.RichTextEditor.Selection.Select(this.RichTextEditor.RichTextEditor.Selection.End, this.RichTextEditor.RichTextEditor.Selection.End);
			}
			catch (Exception ex)
			{
				Trace.TraceError("Could not insert into rtf control. Exception: {0}", ex.ToMessageStack());
			}
		}

		/// <summary>
		/// Inserts a text placeholder to the active mail
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="node">the data binding node</param>
		public void InsertControlTxt(ValueControl type, DataBindingNode node)
		{
			if (this.TextEditor == null || this.TextEditor.TextEditor == null)
			{
				return;
			}

			try
			{
				// Moving the start past the inserted text and zeroing the length puts the caret
				// after the placeholder.
				this.TextEditor.TextEditor.SelectedText = "{" + node.Id + "}";
				this.TextEditor.TextEditor.SelectionStart += this.TextEditor.TextEditor.SelectionLength;
				this.TextEditor.TextEditor.SelectionLength = 0;
			}
			catch (Exception ex)
			{
				Trace.TraceError("Could not insert into rtf control. Exception: {0}", ex.ToMessageStack());
			}
		}
	}
}
