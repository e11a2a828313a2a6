namespace AstroLords.Domain.Espionage
{
    public class EspionageActivityInfo
    {
    }
}
