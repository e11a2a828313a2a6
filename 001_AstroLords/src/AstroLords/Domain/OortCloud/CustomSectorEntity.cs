using AstroLords.Domain.Base;

namespace AstroLords.Domain.OortCloud
{
	/// <summary>
	/// An object of a sector with a look of its own: the model named modelName.
	/// </summary>
	public class CustomSectorEntity : SectorEntity
	{
		public readonly string modelName;

		public CustomSectorEntity (OortEntityType type, string id, string name, BaseLocationInfo location, string modelName)
			: base(type, id, name, location)
		{
			this.modelName = modelName ?? string.Empty;
		}

		public bool isCustomModel {
			get {
				return !string.IsNullOrEmpty (modelName);
			}
		}
	}
}
