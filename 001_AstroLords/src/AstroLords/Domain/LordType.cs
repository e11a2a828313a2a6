namespace AstroLords.Domain
{
	/// <summary>
	/// Типизация лордов
	/// </summary>
	public enum LordType
	{
		Spier,
		Warrior,
		Operative,
		Cyborg,
		Navigator,
		Defender,
		Scientist
	}
}
