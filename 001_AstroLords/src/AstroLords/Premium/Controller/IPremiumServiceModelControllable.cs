using System.Collections;
using Astrolords.Datatypes;

namespace AstroLords.Premium.Controller
{
	/// <summary>
	/// Предоставляет методы для добавления, удаления и управления серверными премиум-услугами
	/// </summary>
	public interface IPremiumServiceModelControllable
	{
		void InitServices(ArrayList data);
		
		void AddServices(ArrayList data);
		
		PremiumService AddService(CommandData data);

		void RemoveService(long id);
		
		void Prolong(long id, string intervalName, long serverTime);
		
		void SetAutoProlong(long id, bool enabled);
		
		/// <summary>
		/// Устанавливает, приостановлена ли услуга c заданным id
		/// </summary>
		void SetSuspended(long id, bool suspended);
		
		PremiumService GetService(long id);
		
		void SetSpies(long id, int spies);
		
		void SetPilots(long id, int pilots);
	}
}
