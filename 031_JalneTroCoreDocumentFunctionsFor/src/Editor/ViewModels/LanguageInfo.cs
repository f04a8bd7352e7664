/*
 * Describes one language offered by the editor, deriving from an LCID the culture name, its
 * neutral parent and a default culture, plus the name to display; only IsSelected changes after
 * construction, and it raises change notification.
 */
using System.Globalization;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public class LanguageInfo : BaseViewModel
	{
		private bool _isSelected;

		public LanguageInfo(int lcid, int defaultLcid, bool isCurrent, bool showFullName)
		{
			CurrentLangLcid = lcid;
			var info = new CultureInfo(lcid);
			CurrentLang = info.Name;
			// A neutral culture is its own neutral language, while a specific one such as de-CH
			// uses its parent, here de.
			if (info.IsNeutralCulture)
			{
				NeutralLang = CurrentLang;
				NeutralLangLcid = lcid;
			}
			else
			{
				NeutralLang = info.Parent.Name;
				NeutralLangLcid = info.Parent.LCID;
			}

			var defaultInfo = new CultureInfo(defaultLcid);
			DefaultLang = defaultInfo.Name;
			DefaultLangLcid = defaultInfo.LCID;

			// Without the full name, the parent culture's display name is shown.
			if (showFullName)
			{
				CurrentDisplayName = info.DisplayName;
			}
			else
			{
				CurrentDisplayName = info.Parent.DisplayName;
			}

			IsCurrent = isCurrent;
		}

		public string CurrentDisplayName { get; }

		public bool IsCurrent { get; }

		public string CurrentLang { get; }

		public string NeutralLang { get; }

		public string DefaultLang { get; }

		public int CurrentLangLcid { get; }

		public int NeutralLangLcid { get; }

		public int DefaultLangLcid { get; }

		public bool IsSelected
		{
			get => _isSelected;
			set => RaisePropertyChanged(ref _isSelected, value);
		}
	}
}
