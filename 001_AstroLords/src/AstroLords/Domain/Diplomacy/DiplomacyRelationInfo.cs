namespace AstroLords.Domain.Diplomacy
{
    public class DiplomacyRelationInfo
    {
    }
}
