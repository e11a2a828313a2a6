namespace AstroLords.Quests
{
    /// <summary>
    /// An award of a player's profile; its name, description, icon and picture address are
    /// localization entries "PROFILE_AWARD_&lt;name&gt;_...".
    /// </summary>
    public class ProfileAward
    {
        public readonly string Name;

        public ProfileAward(string name)
        {
            Name = name;
        }

        public string LocalizedName
        {
            get { return AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_name", Name); }
        }

        public string Description
        {
            get { return AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_description", Name); }
        }

        public string IconName
        {
            get { return AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_icon", Name); }
        }

        public static string GetPicURL(string name)
        {
            return AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_picURL", name);
        }
    }
}
