/*
 * Gives a sample label numbered 1 whose text is a fixed four-line address, with no owning dialog
 * attached.
 */
namespace JalneTro.LabelData.ViewModel
{
	public class LabelViewModelDesignTime : LabelViewModel
	{
		#region Konstruktoren

		public LabelViewModelDesignTime()
			: base()
		{
			Number = 1;
			Text   = "Herr\nHans Muster\nBahnhofstrasse 1\n9000 St. Gallen";
		}

		#endregion
	}
}
