namespace AstroLords.Domain.Diplomacy
{
    public class UnionOfferInfo
    {
    }
}
