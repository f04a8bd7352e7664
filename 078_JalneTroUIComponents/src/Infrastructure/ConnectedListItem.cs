namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// An item of a list drawn as a line of connected points: whether this item shows its point and
	/// the line above and below it.
	/// </summary>
	public class ConnectedListItem<T> : BaseViewModel
	{
		private bool _showPoint;
		private bool _showUpperLine;
		private bool _showBottomLine;
		private bool _isActive;

		public ConnectedListItem(T item)
		{
			Item = item;
		}

		public T Item { get; }

		public bool ShowPoint
		{
			get => _showPoint;
			set => RaisePropertyChanged(ref _showPoint, value);
		}

		public bool ShowUpperLine
		{
			get => _showUpperLine;
			set => RaisePropertyChanged(ref _showUpperLine, value);
		}

		public bool ShowBottomLine
		{
			get => _showBottomLine;
			set => RaisePropertyChanged(ref _showBottomLine, value);
		}

		/// <summary>
		/// The item is the one the editor shows.
		/// </summary>
		public bool IsActive
		{
			get => _isActive;
			set => RaisePropertyChanged(ref _isActive, value);
		}
	}
}
