namespace AstroLords.Domain.Diplomacy
{
    public class AgressionInfo : DiplomacyRelationInfo
    {
    }
}
