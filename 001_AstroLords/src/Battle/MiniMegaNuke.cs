/*
 * The blast wave of the nuke and the center nuke.
 */
namespace Battle
{
    public class MiniMegaNuke : Nuke
    {
    }
}
