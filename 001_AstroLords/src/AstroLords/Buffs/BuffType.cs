/*
 * The kind of a buff as the server names it in "type"; a name the client doesn't know reads as
 * Undefined.
 */
namespace AstroLords.Buffs
{
    public enum BuffType
    {
        Undefined
    }
}
