namespace AstroLords.Premium
{
	/// <summary>
	/// Предоставляет методы для настройки премиум-сервиса автоисследования
	/// </summary>
	public interface IAutoexplorationControllable
	{
		void SetPilots(int pilots);
	}
}
