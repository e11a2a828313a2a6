/*
 * The mega nuke's blast wave.
 */
namespace Battle
{
    public class MegaNuke : Nuke
    {
    }
}
