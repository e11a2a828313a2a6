namespace AstroLords.UI.Hangar
{
    /// <summary>
    /// The hangar's switch between the captain's and the starbase's view.
    /// </summary>
    public interface IHangarTabs
    {
        void SwitchToCaptain();
        void SwitchToStarbase();
    }
}
