namespace AstroLords.Domain.Diplomacy
{
    public class DiplomacyOwnBaseInfo : DiplomacyBaseInfo
    {
    }
}
