namespace AstroLords.Domain
{

	/// <summary>
	/// Defines control over base which is defined by base and types of lords that can control it
	/// </summary>
	public interface IBaseLordLocationReadonly
	{
		BaseLordLocation.LordsPositionType Type
		{
			get;
		}

		long BaseId
		{
			get;
		}

		long SupportingBaseId
		{
			get;
		}

		string BaseBattleId
		{
			get;
		}

		string BaseBattleTeamId
		{
			get;
		}

		string BaseMissionId
		{
			get;
		}

		BaseLordLocation Clone();
	}
}
