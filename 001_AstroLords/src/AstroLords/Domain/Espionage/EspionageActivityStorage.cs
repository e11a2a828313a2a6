namespace AstroLords.Domain.Espionage
{
    public class EspionageActivityStorage
    {
    }
}
