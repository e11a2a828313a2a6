/*
 * The picture and title of an Oort cloud object type, from the localization texts
 * ("OORTOBJECTS_<type>_PICTURE" and "OORTOBJECTS_<type>_TITLE").
 */
using AstroLords.Domain.OortCloud;

public static class AsteroidIconView
{
    public static string GetOortObjectIco(OortEntityType type)
    {
        return AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_PICTURE", type);
    }

    public static string GetOortObjectTitle(OortEntityType type)
    {
        return AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_TITLE", type);
    }
}
