/// <summary>
/// The table of the missions list; it places its children as UITable does.
/// </summary>
public class MissionsUITable : UITable
{
}
