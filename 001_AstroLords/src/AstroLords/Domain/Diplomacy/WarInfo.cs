namespace AstroLords.Domain.Diplomacy
{
    public class WarInfo : DiplomacyRelationInfo
    {
    }
}
