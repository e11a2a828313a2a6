// WIP base
namespace AstroLords.Domain.Account
{
    public class BuildingDescriptor
    {
    }
}
