// WIP base
namespace AstroLords.Domain
{
    public class ShipModel : ShipInfo
    {
    }
}
