/*
 * Represents a culture as a node in a language tree, with flags marking default and chosen
 * document and UI languages. The constructor links each child flagged as a document or user
 * language back to this node as the language it inherits from. Neutral cultures start visible and
 * specific ones start hidden. Any property change also raises DisplayText, which is built from the
 * culture name plus a region name for specific cultures.
 */
using System.Globalization;
using System.Windows.Markup;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
	public class LanguageViewModel : BaseViewModel
	{
		public CultureInfo CultureInfo { get; }
		
		public bool IsSpecific { get; }

		public bool IsDefaultDocumentLanguage { get; }

		public bool IsDefaultUiLanguage { get; }

		public bool IsDocumentLanguage { get; }

		public bool IsUserLanguage { get; }

		public LanguageViewModel[] Children { get; }

		public bool IsUnknown { get; }

		private bool _isVisible;
		public bool IsVisible
		{
			get { return _isVisible; }
			internal set { RaisePropertyChanged(ref _isVisible, value); }
		}

		public LanguageViewModel DocumentLanguageToInheritFrom { get; set; }

		public LanguageViewModel UiLanguageToInheritFrom { get; set; }

		public LanguageViewModel(
			CultureInfo cultureInfo,
			LanguageViewModel[] children,
			bool isDefaultDocumentLanguage,
			bool isDefaultUiLanguage,
			bool isDocumentLanguage,
			bool isUserLanguage,
			bool isUnknown)
		{
			CultureInfo = cultureInfo;
			IsSpecific = !cultureInfo.IsNeutralCulture;
			IsVisible = cultureInfo.IsNeutralCulture;
			IsDefaultDocumentLanguage = isDefaultDocumentLanguage;
			IsDefaultUiLanguage = isDefaultUiLanguage;
			IsDocumentLanguage = isDocumentLanguage;
			IsUserLanguage = isUserLanguage;
			Children = children;
			IsUnknown = isUnknown;
			// Children must not be null. Each child's two inherit links are overwritten, and set
			// to null when the child lacks the matching flag.
			foreach (var child in Children)
			{
				child.DocumentLanguageToInheritFrom = child.IsDocumentLanguage ? this : null;
				child.UiLanguageToInheritFrom = child.IsUserLanguage ? this : null;
			}

			PropertyChanged += (sender, e) =>
			{
				// The name check stops the handler from re-raising its own DisplayText
				// notification without end.
				if (e.PropertyName != nameof(DisplayText))
				{
					RaisePropertyChanged(nameof(DisplayText));
				}
			};
		}

		public string DisplayText { get { return GetDisplayText(); } }

		private string GetDisplayText()
		{
			string text;
			if (CultureInfo.IsNeutralCulture)
			{
				text = CultureInfo.DisplayName;
			}
			else
			{
				// A specific culture shows its parent culture's display name followed by its
				// region's display name in parentheses, for example the parent name of en-US plus
				// the en-US region name.
				text = CultureInfo.Parent.DisplayName;
				// The invariant culture is not neutral but has an empty name, so no RegionInfo is
				// built for it and only the parent name is used.
				if (IsSpecific && !string.IsNullOrEmpty(CultureInfo.Name))
				{
					var regionInfo = new RegionInfo(CultureInfo.Name);
					text += " (" + regionInfo.DisplayName + ")";
				}
			}
			return text;
		}

		public XmlLanguage XmlLanguage { get { return XmlLanguage.GetLanguage(CultureInfo.Name); } }

		public override string ToString()
		{
			return GetDisplayText();
		}
	}
}
