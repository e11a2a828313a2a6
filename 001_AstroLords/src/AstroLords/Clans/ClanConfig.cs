/*
 * Clan settings: the price of founding a clan.
 */
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Clans
{
    public class ClanConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently parsed ClanConfig and
        /// stays null until one has been parsed.
        /// </summary>
        public static ClanConfig Instance { get; private set; }

        public readonly EntityContainer CreationPrice;

        public ClanConfig(CommandData data) : base(data)
        {
            Instance = this;
            CreationPrice = new EntityContainer(data.GetCommandData("CreationPrice"));
        }
    }
}
