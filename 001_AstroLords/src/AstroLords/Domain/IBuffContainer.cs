namespace AstroLords.Domain
{
	public interface IBuffContainer
	{
		/// <summary>
		/// Поучить список баффов для текущей сущности
		/// </summary>
		System.Collections.Generic.List<BuffInfo> getBuffs
		{
			get;
		}

		string getName
		{
			get;
		}
	}
}
