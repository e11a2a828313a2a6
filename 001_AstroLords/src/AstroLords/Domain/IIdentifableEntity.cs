/*
 * Two getters, one for a localized description string and one for a localized icon string.
 */
namespace AstroLords.Domain
{
	public interface IIdentifableEntity
	{
		string GetLocalizationDescription
		{
			get;
		}

		string GetLocalizationIcon
		{
			get;
		}
	}
}
