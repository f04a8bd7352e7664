namespace JalneTro.AddressCover.ViewModel
{
	/// <summary>
	/// View model for design time support in Blend.
	/// </summary>
	public class LabelViewModelDesignTime : LabelViewModel
	{
		#region Constructors and Destructor

		/// <summary>
		/// Initializes a new instance of the LabelViewModelDesignTime class.
		/// </summary>
		public LabelViewModelDesignTime()
		{
			// Sample address so the label shows text in the designer without a contact or dialog.
			Text = "Herr\nHans Muster\nBahnhofstrasse 1\n9000 St. Gallen";
		}

		#endregion
	}
}
