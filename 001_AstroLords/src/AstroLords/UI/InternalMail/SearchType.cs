/*
 * Sources for internal mail search: the rating list or the contacts.
 */
namespace AstroLords.UI.InternalMail
{
	public enum SearchType
	{
		RatingSearch,
		ContactsSearch
	}
}
