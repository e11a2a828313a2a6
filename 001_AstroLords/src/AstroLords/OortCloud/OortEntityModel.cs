/*
 * An object of the cloud as the Oort views show it. Names from the server are localization keys;
 * a nameless object is called after its type, and its description and picture come from its
 * type ("OORTOBJECTS_<type>_TITLE", "_DESCRIPTION", "_PICTURE").
 */
using AstroLords.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.Observers;

namespace AstroLords.OortCloud
{
	public class OortEntityModel : Observable
	{
		public OortEntityModel (OortEntityType type) : this(type, string.Empty, null)
		{
		}

		public OortEntityModel (OortEntityType type, string name, IReadonlyOortLocationModel location)
		{
			Type = type;
			Name = name ?? string.Empty;
			Location = location;
		}

		public OortEntityType Type { get; private set; }

		public string Name { get; private set; }

		/// <summary>
		/// Where the object is; null for an object that has no place of its own.
		/// </summary>
		public IReadonlyOortLocationModel Location { get; protected set; }

		public virtual string Title {
			get {
				if (!string.IsNullOrEmpty (Name)) {
					return AstroLordsLocalization.getValue (Name);
				}
				return AstroLordsLocalization.getFormat ("OORTOBJECTS_{0}_TITLE", Type);
			}
		}

		public virtual string Description {
			get {
				return AstroLordsLocalization.getFormat ("OORTOBJECTS_{0}_DESCRIPTION", Type);
			}
		}

		public virtual string Ico {
			get {
				return AstroLordsLocalization.getFormat ("OORTOBJECTS_{0}_PICTURE", Type);
			}
		}
	}
}
