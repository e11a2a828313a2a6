/// <summary>
/// A table that nested tables and toggled sections lay out again (TableUpdater,
/// UnicalUIToggleSectionBehaviour); it places its children as UITable does.
/// </summary>
public class ExtendedUITable : UITable
{
}
