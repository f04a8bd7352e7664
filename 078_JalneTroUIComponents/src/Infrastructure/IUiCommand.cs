/*
 * A command that carries its own display data: a Font Awesome icon, main and secondary text, a
 * tooltip, and default and cancel flags. It also offers a way to signal that CanExecute should be
 * queried again.
 */
using System.Windows.Input;
using FontAwesome.WPF;

namespace JalneTro.UI.Components.Infrastructure
{
	public interface IUiCommand : ICommand
	{
		FontAwesomeIcon Icon { get; set; }

		string Text { get; set; }

		string SecondaryText { get; set; }

		string ToolTip { get; set; }

		bool IsDefault { get; set; }

		bool IsCancel { get; set; }

		bool HasIcon { get; }

		bool HasSecondaryText { get; }

		void RaiseCanExecuteChanged();
	}
}
