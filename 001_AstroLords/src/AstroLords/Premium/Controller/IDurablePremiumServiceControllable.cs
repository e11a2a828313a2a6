namespace AstroLords.Premium.Controller
{
	/// <summary>
	/// Предоставляет методы для настройки серверных премиум-услуг с временем действия
	/// </summary>
	public interface IDurablePremiumServiceControllable
	{
		void Prolong(string intervalName, long serverTime);
		
		void SetAutoProlong(bool enabled);
		
		/// <summary>
		/// Устанавливает, приостановлена ли услуга
		/// </summary>
		void SetSuspended(bool suspended);
	}
}
