using Astrolords.Datatypes;

namespace AstroLords.Base
{
	public static class OortLocationModelDeserializer
	{
		/// <summary>
		/// Reads {"lng", "lat"}; no data gives the empty place (0, 0).
		/// </summary>
		public static OortLocationModel Create (CommandData data)
		{
			if (data == null) {
				return new OortLocationModel (0f, 0f);
			}
			return new OortLocationModel (data.GetFloat ("lng", 0f), data.GetFloat ("lat", 0f));
		}
	}
}
