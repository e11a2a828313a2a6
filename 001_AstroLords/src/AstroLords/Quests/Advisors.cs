namespace AstroLords.Quests
{
	// Уточнённый советник, может отличаться от advisorKind
	public enum Advisors
	{
		ALL,
		MAIN,
		SPY,
		EXPLORER,
		SCIENTIST,
		BUILDER,
		MILITARIST,
		DIPLOMAT,
		PRODUCER
	}
}
