/*
 * Discoverable Oort cloud object kinds with explicit values 1 to 13. No member is 0, so a default
 * value names none of them.
 */
namespace AstroLords.Domain.OortCloud
{
	public enum DiscoveringObjectType
	{
	    UNDEFINED_OBJECT = 1,
        EMPTY_ASTEROID = 2,
        ALIEN_ASTEROID = 3,
        MINERAL = 4,
        MICROCHIP = 5,
        BOSS = 6,
        ARTIFACT = 7,
        OFFICER = 8,
        IMPROVE = 9,
        QUEST = 10,
        SURPRISE = 11,
        CREDIT = 12,
        /// <summary>
        /// Босс тритиевого облака
        /// </summary>
        TRITIUM = 13
	}
}
