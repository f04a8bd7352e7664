using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Shared.Document;

namespace JalneTro.AddIn.Shared.Binding
{
	/// <summary>
	/// A node of the data binding pane: a section (group), a folder, or an element of the data
	/// model with the control proposed for it.
	/// </summary>
	public class DataBindingNode : NotificationObject
	{
		private bool isExpanded;

		/// <summary>
		/// A node for an element of the data model; the id attribute names it, else the element name.
		/// </summary>
		public DataBindingNode(XElement element)
		{
			this.Name = element.Name.LocalName;
			this.Id = (string)element.Attribute("id");
			this.DisplayText = this.Id ?? this.Name;
			this.ProposedType = ControlTypes.ForElement(this.Name);
			if (this.Id != null)
			{
				this.XPathToNode = string.Format("//{0}[@id='{1}']", this.Name, this.Id);
				this.XPathToValue = CustomDataNode.GetXPathToValue(this.Name, this.Id);
			}

			var sectionNames = element.Ancestors().Select(t => t.Name.LocalName).ToList();
			this.IsFormsElement = sectionNames.Contains(CustomXmlPartSectionNames.FormsSectionName);
			this.IsDocumentParameter = sectionNames.Contains(CustomXmlPartSectionNames.ParameterSectionName);
		}

		/// <summary>
		/// A folder for one level of a dotted id.
		/// </summary>
		public DataBindingNode(string displayText)
		{
			this.DisplayText = displayText;
		}

		public ObservableCollection<DataBindingNode> Nodes { get; } = new ObservableCollection<DataBindingNode>();

		public string Name { get; }

		public string Id { get; }

		public string DisplayText { get; set; }

		/// <summary>
		/// "Group" for a section, "Folder", the proposed type's title, or the element name.
		/// </summary>
		public string NodeType { get; set; }

		public ControlType ProposedType { get; }

		public string XPathToNode { get; }

		public string XPathToValue { get; }

		public bool IsFormsElement { get; }

		public bool IsDocumentParameter { get; }

		/// <summary>
		/// Set in Outlook, where nodes go into the mail editors as placeholders.
		/// </summary>
		public bool IsOutlook { get; set; }

		public bool IsGroupRoot => this.NodeType == "Group";

		public bool IsFolder => this.NodeType == "Folder";

		public bool IsNodeGroup => this.NodeType == CustomDataNodeGroup.ElementName;

		public bool IsExpanded
		{
			get { return this.isExpanded; }
			set
			{
				this.isExpanded = value;
				this.RaisePropertyChanged(nameof(this.IsExpanded));
			}
		}

		/// <summary>
		/// Called on a group once its children are listed: a group with content starts expanded.
		/// </summary>
		public void Initialize()
		{
			this.IsExpanded = this.Nodes.Count > 0;
		}
	}
}
