/*
 * A component that can check its own setup: Validate gives a description of what is wrong, or
 * an empty string when it is set up right.
 */
namespace Assets.Scripts.AstroLords.Library
{
    public interface IValidatable
    {
        string Validate();
    }
}
