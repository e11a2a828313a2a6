namespace AstroLords.Domain.Diplomacy
{
    public class WarBaseInfo : DiplomacyBaseInfo
    {
    }
}
