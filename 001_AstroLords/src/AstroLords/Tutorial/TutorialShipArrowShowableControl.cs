namespace AstroLords.Tutorial
{
    /// <summary>
    /// The arrow pointing at a battle target (a ship or a quest portal) that the tutorial shows by name;
    /// the arrow is the object set in the prefab.
    /// </summary>
    public class TutorialShipArrowShowableControl : TutorialShowableControl
    {
    }
}
