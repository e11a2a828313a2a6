namespace AstroLords.Tutorial
{
    /// <summary>
    /// A button the tutorial waits for.
    /// </summary>
    public class TutorialButtonControl : TutorialControl
    {
    }
}
