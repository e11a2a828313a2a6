/// <summary>
/// The orbiting camera of the Oort cloud and the trade station, zoomed by ScaleDragOrbitByButtons
/// through IdealDistance; it orbits as TBDragOrbit does.
/// </summary>
public class ExtendedTBDragOrbit : TBDragOrbit
{
}
