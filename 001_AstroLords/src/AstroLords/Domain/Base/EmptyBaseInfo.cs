using Assets.Scripts.Clean.Configuration;

namespace AstroLords.Domain.Base
{
    /// <summary>
    /// An asteroid without owner, as a target for capture: the server knows it by its asteroid
    /// id (a string) rather than by a base id.
    /// </summary>
    public class EmptyBaseInfo : BaseInfo
    {
        public readonly string asteroidId;

        public EmptyBaseInfo(string name, string asteroidId, long id, BaseLocationInfo location)
            : base(id, 0, name, BasesConfig.BaseType.EMPTY, location)
        {
            this.asteroidId = asteroidId;
        }
    }
}
