/*
 * Declares four contact-list kinds, numbered from zero in declaration order.
 */
namespace AstroLords
{
    public enum ContactListType
    {
        COMMON,
        IGNORE,
        CLAN,
        NONE
    }
}
