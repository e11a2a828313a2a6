/*
 * Contact list kinds for internal mail: common, ignore and clan.
 */
namespace AstroLords.InternalMail
{
	public enum CONTACT_LIST_TYPE
	{
		COMMON,
		IGNORE,
		CLAN
	}
}
