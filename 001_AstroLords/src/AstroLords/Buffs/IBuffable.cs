/*
 * A value that BuffsController tells when the buffs of its player change.
 */
namespace AstroLords.Buffs
{
    internal interface IBuffable
    {
        void OnBuffsChanged();
    }
}
