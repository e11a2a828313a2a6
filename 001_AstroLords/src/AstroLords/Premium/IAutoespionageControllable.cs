namespace AstroLords.Premium
{
	/// <summary>
	/// Предоставляет методы для настройки премиум-сервиса автошпионажа
	/// </summary>
	public interface IAutoespionageControllable
	{
		void SetSpies(int spies);
	}
}
