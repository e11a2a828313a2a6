namespace AstroLords.Domain.Diplomacy
{
    public class UnionInfo : DiplomacyRelationInfo
    {
    }
}
