using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// A union offer: {"username" (the other player), "offerToMe" (whether that player made it)}.
    /// </summary>
    public class UnionOfferInfo
    {
        public readonly string Username;
        public readonly bool OfferToMe;

        public UnionOfferInfo(string username, bool offerToMe)
        {
            Username = username;
            OfferToMe = offerToMe;
        }

        public UnionOfferInfo(CommandData data)
            : this(data.GetString("username", string.Empty).ToUpper(), data.GetBool("offerToMe", false))
        {
        }
    }
}
