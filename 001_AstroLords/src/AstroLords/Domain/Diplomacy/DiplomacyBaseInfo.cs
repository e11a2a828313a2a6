using AstroLords.Domain.Base;

namespace AstroLords.Domain.Diplomacy
{
    public class DiplomacyBaseInfo : BaseInfo
    {
    }
}
