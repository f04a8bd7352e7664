/*
 * Marks the person side: CompanyContact writes this type's changes to the contact's person.
 */
namespace JalneTro.RecipientAddresses.ViewModel
{
	public class CompanyContactPrivate : CompanyContact
	{
		public CompanyContactPrivate(RecipientDetailsViewModel d)
			:base (d)
		{
			
		}
	}
}
