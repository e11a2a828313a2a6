/*
 * The pooled beam of a laser that keeps burning (worm laser, healing beam); SlowLaserShell moves
 * its ends each frame.
 */
namespace Battle.Weapons
{
    public class SlowLaser : LinedEffectView
    {
    }
}
