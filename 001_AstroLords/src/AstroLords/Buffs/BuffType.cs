/*
 * The kind of a buff as its data's "type" names it; names the client does not know read as
 * Undefined.
 */
namespace AstroLords.Buffs
{
    public enum BuffType
    {
        Undefined
    }
}
